/*
 * Drives the scene through girl outfit choice and unlocking, the level-based makeup and clothes
 * reminders, and music and sound control. It checks each of these through the managers' public
 * fields and the PlayerPrefs keys they share. The outfit and clothes-reminder tests meet at the
 * outfitChanged flag: ChangeOutfit raises it when the outfit really changed, and a shown clothes
 * reminder clears it. Music timing is checked by running 0.02-second frames through Frames, so
 * fade stages are asserted at elapsed times.
 */
using System.Linq;
using Common.Managers;
using UnityEngine;
using Xunit;

public class OutfitAndMusicTests : SceneTest
{
    [Fact]
    public void OutfitsAreChosenPerGirlBrowsedUnlockedAndChanged()
    {
        GirlManager girl = Get<GirlManager>();
        // SetGirl(2) starts body, shorts and shoe at the girl's index, 2 each, and that body
        // counts as unlocked, so ChangeOutfit with nothing new leaves outfitChanged false.
        girl.SetGirl(2);
        Assert.Equal(new[] { 2, 2, 2 }, new[] { girl.bodyOutfitIndex, girl.shortsOutfitIndex, girl.shoeOutfitIndex });
        Assert.True(girl.IsUnlockedCurrentBody());
        girl.ChangeOutfit();
        Assert.False(girl.outfitChanged);

        // The unlock checks fold out-of-range indexes back into range as they run: body -1 reads
        // back as 5 afterwards, and shorts 6 reads back as 0.
        girl.bodyOutfitIndex = -1;
        Assert.False(girl.IsUnlockedCurrentBody());
        Assert.Equal(5, girl.bodyOutfitIndex);
        girl.UnlockCurrentBody();
        Assert.True(girl.IsUnlockedCurrentBody());
        girl.shortsOutfitIndex = 6;
        Assert.True(girl.IsUnlockedCurrentShorts());
        Assert.Equal(0, girl.shortsOutfitIndex);
        // Shoe 4 starts locked, and UnlockCurrentShoe unlocks whichever index is currently set.
        girl.shoeOutfitIndex = 4;
        Assert.False(girl.IsUnlockedCurrentShoe());
        girl.UnlockCurrentShoe();
        Assert.True(girl.IsUnlockedCurrentShoe());

        // With a real change pending (body is now 5), ChangeOutfit records it in
        // lastBodyOutfitIndex, raises outfitChanged and drops the new-clothes counter from 7 to 1.
        PlayerPrefs.SetInt("minigames.new.clothes", 7);
        girl.ChangeOutfit();
        Assert.True(girl.outfitChanged);
        Assert.Equal(5, girl.lastBodyOutfitIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("minigames.new.clothes"));
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(4, true)]
    [InlineData(12, true)]
    public void TheMakeupReminderComesAtTheFirstLevelThenEveryDivider(int completed, bool shown)
    {
        // Completed counts of 1, 4 and 12 give no reminder, a reminder and a reminder, and the
        // count is read from PlayerPrefs at the time of the call.
        PlayerPrefs.SetInt("minigames.completed.count", completed);

        Assert.Equal(shown, Get<ModelManager>().popupReminderSettings.HasToShowMakeupReminder());
    }

    [Fact]
    public void TheClothesReminderComesEveryFourthGameAndClearsTheOutfitFlag()
    {
        LevelBasedPopupReminderModule reminders = Get<ModelManager>().popupReminderSettings;
        Get<GirlManager>().outfitChanged = true;
        // At count 3 no reminder shows and outfitChanged stays set, while at 8 the reminder shows
        // and that same call clears the flag.
        PlayerPrefs.SetInt("minigames.new.clothes", 3);
        Assert.False(reminders.HasToShowChangeClothesReminder());
        Assert.True(Get<GirlManager>().outfitChanged);

        PlayerPrefs.SetInt("minigames.new.clothes", 8);
        Assert.True(reminders.HasToShowChangeClothesReminder());
        Assert.False(Get<GirlManager>().outfitChanged);
    }

    [Fact]
    public void MusicFadesBetweenClipsAndSoundsCanBeMuted()
    {
        MusicManager music = Get<MusicManager>();
        // Music is already playing from the start, and after about 1.1 s of frames it reaches its
        // full volume of 0.7 with status Playing.
        Assert.True(music.musicSource.isPlaying);
        Frames(1.1f);
        Assert.Equal(0.7f, music.musicSource.volume);
        Assert.Equal(MusicManager.MusicStatus.Playing, music.status);

        // Asking for the clip that is already playing leaves the status at Playing and starts no
        // fade.
        music.PlayMusic(music.interfaceMusicClip);
        Assert.Equal(MusicManager.MusicStatus.Playing, music.status);
        AudioClip date = new AudioClip { name = "date" };
        music.PlayMusic(date);
        // A new clip first fades the old one out: volume is between 0.3 and 0.4 while the old clip
        // still plays, and the swap happens only after the fade-out, which then starts FadingIn.
        Frames(0.5f);
        Assert.InRange(music.musicSource.volume, 0.3f, 0.4f);
        Assert.Equal("interface", music.musicSource.clip.name);
        Frames(0.6f);
        Assert.Equal("date", music.musicSource.clip.name);
        Assert.Equal(MusicManager.MusicStatus.FadingIn, music.status);
        Frames(1.1f);
        Assert.Equal(0.7f, music.musicSource.volume);

        // Music turned off while a change fades out: the queued clip waits for music on.
        music.PlayMusic(music.interfaceMusicClip);
        music.ChangeMusic();
        Frames(0.3f);
        Assert.False(music.musicSource.isPlaying);
        music.ChangeMusic();
        Assert.True(music.musicSource.isPlaying);
        Assert.Equal("interface", music.musicSource.clip.name);

        // Muting sound sets soundSource volume to 0, but one-shots are still played, so both the
        // click and the muted clip appear in order, and the pitch argument is applied either way.
        music.PlayButtonClick();
        Assert.Equal(1f, music.soundSource.volume);
        music.ChangeSound();
        music.Play(date, 1f, 1.5f);
        Assert.Equal(0f, music.soundSource.volume);
        Assert.Equal(1.5f, music.soundSource.pitch);
        Assert.Equal(new[] { "click", "date" }, music.soundSource.playedOneShots.Select(c => c.name));
    }

    [Fact]
    public void TheSoundSettingHoldsAfterANewStart()
    {
        Get<MusicManager>().ChangeSound();
        // Restart saves on pause, so the muted sound comes back as soundEnabled false with volume
        // 0.
        Restart();
        Assert.False(Get<MusicManager>().soundEnabled);
        Assert.Equal(0f, Get<MusicManager>().soundSource.volume);

        Get<MusicManager>().ChangeSound();
        Get<MusicManager>().ChangeMusic();
        // Music switched off survives a restart and nothing plays, and switching it back on starts
        // the interface clip.
        Restart();
        Assert.Equal(1f, Get<MusicManager>().soundSource.volume);
        Assert.False(Get<MusicManager>().musicEnabled);
        Assert.False(Get<MusicManager>().musicSource.isPlaying);
        Get<MusicManager>().ChangeMusic();
        Assert.Equal("interface", Get<MusicManager>().musicSource.clip.name);
    }
}
