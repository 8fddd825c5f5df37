/*
 * Defines a serializable remembered chat line, a player flag plus its text, and an empty start
 * parameter type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common;
using Common.Managers;
using Common.Managers.States;
using TMPro;

[Serializable]
public class RememberedChatMessage
{
    public bool player;
    public string message;
}
namespace States
{
    public class ChatBotStateStartParameter : StartParameter
    {

    }
}
