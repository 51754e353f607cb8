/*
 * Keeps every display string in one static dictionary, built when the class is first used, and
 * resolves text only through Get. Lookup ignores case under ordinal rules, so
 * "TXT_PROMPT_BUTTON_OK" and "txt_prompt_button_ok" both give "OK". Because a missing key comes
 * back as the key itself, a typo or an absent entry shows on screen as the raw key instead of a
 * blank label or an exception.
 */
using System;
using System.Collections.Generic;

// The game's English texts by key, any case; an unknown key reads as itself.
public static class GameLocalization
{
    /// <summary>
    /// Public, static and writable by any caller; it starts as English, the only language whose
    /// texts are in the table below.
    /// </summary>
    public static GameLanguage gameLanguage = GameLanguage.English;

    /// <summary>
    /// Resolves a key in two steps: it rejects null or empty input, then tries the dictionary.
    /// Examples: Get("txt_prompt_title_info") returns "Info", Get("txt_missing") returns
    /// "txt_missing", Get(null) returns null and Get("") returns the empty string.
    /// </summary>
    public static string Get(string pKey)
    {
        string tText;
        // The emptiness test must come first. The short-circuit keeps a null key away from
        // TryGetValue, which throws ArgumentNullException on null, so callers can pass unset keys
        // without guarding.
        if (string.IsNullOrEmpty(pKey) || !English.TryGetValue(pKey, out tText))
        {
            // Falling back to the key means a caller gets displayable text for any non-null key.
            return pKey;
        }
        return tText;
    }

    /// <summary>
    /// The collection initializer calls Add for each pair, so two keys that match when case is
    /// ignored would throw during type initialization, and every later use of the class would then
    /// fail. Keys are free-form strings and may contain dots, as in "txt_message_9.1". Values are
    /// returned exactly as stored, including the trailing space in "Clip by " that a caller can
    /// append a name to.
    /// </summary>
    static readonly Dictionary<string, string> English = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        {"txt_intro_1_friend", "Did you see the dance crew? They were amazing!"},
        {"txt_intro_2_player", "I wish I could dance like that."},
        {"txt_intro_3_friend", "They are looking for new dancers. You should join!"},
        {"txt_intro_4_player", "Me? I have never danced on a stage."},
        {"txt_intro_5_friend", "Get ready, practise hard and you will be a star."},
        {"txt_intro_6_player", "All right, let's do it!"},
        {"txt_tutorial_1_1_Kim", "Hi, I'm Kim, captain of the dance crew. Welcome!"},
        {"txt_tutorial_1_2_player", "Hi Kim! I want to join the crew."},
        {"txt_tutorial_1_3_Kim", "First let's get you dressed. Tap yourself to choose what to do."},
        {"txt_tutorial_3_1_Kim", "Great outfit! Now let's design your dance."},
        {"txt_tutorial_4_1_Kim", "Drag dance moves into the list to build your routine."},
        {"txt_tutorial_6_1_Kim", "Your routine is ready. Time for the show!"},
        {"txt_tutorial_7_1_Mean", "You, on stage? This will be fun to watch."},
        {"txt_tutorial_7_2_Kim", "Don't listen to her. Tap the rings in time with the music!"},
        {"txt_tutorial_10_1_Mean", "Not bad, for a beginner."},
        {"txt_tutorial_10_2_Mean", "But the voters will have the last word."},
        {"txt_tutorial_10_3_Mean", "Let's see what the voters think of you."},
        {"txt_tutorial_10_4_Judge", "The votes are in. Let's see your score!"},
        {"txt_tutorial_11_1_Judge", "Vote for the best dance!"},
        {"txt_tutorial_12_1_Kim", "This is the leaderboard. Win fans to climb it!"},
        {"txt_tutorial_14_1_player", "I did it! My first show!"},
        {"txt_tutorial_15_1_Kim", "Well done! Keep practising to win more fans."},
        {"txt_tutorial_17_1_Kim", "Fill this meter to earn stars and open new places."},
        {"txt_tutorial_18_1_Kim", "Design the stage for your show."},
        {"txt_tutorial_19_1_Kim", "Pick effects to make your show shine."},
        {"txt_story_2_1_basketball_captain", "Hey, I saw your show. Nice moves!"},
        {"txt_story_2_2_player", "Thanks! Who are you?"},
        {"txt_story_2_3_basketball_captain", "I'm Liam, captain of the basketball team."},
        {"txt_story_2_4_basketball_captain", "Our team could use some cheering at the next game."},
        {"txt_story_2_5_player", "We would love to cheer for you!"},
        {"txt_story_2_6_Kim", "Then you need to get fit. Off to the gym!"},
        {"txt_story_3_1_Kim", "Look, our crew is on the leaderboard!"},
        {"txt_story_3_2_player", "Wow, people are watching us!"},
        {"txt_story_3_3_Kim", "Every show brings us more fans."},
        {"txt_story_3_4_player", "Then let's put on more shows!"},
        {"txt_story_3_5_Kim", "That's the spirit. Let's climb to the top."},
        {"txt_story_3_6_player", "The top, here we come!"},
        {"txt_story_4_1_Judge", "Your crew is rising fast. Keep it up!"},
        {"txt_story_4_2_mentor", "You are getting good. Ready for a harder routine?"},
        {"txt_story_4_2_player", "I'm ready for the next show!"},
        {"txt_story_4_3_basketball_captain", "Our big game is coming. Will you dance at it?"},
        {"txt_story_4_3_player", "I'm ready. Teach me!"},
        {"txt_story_4_4_mentor", "Then practise your new moves every day."},
        {"txt_story_4_4_player", "Let's design a new dance for the game!"},
        {"txt_story_5_1_player", "Liam, thank you for everything."},
        {"txt_story_5_2_basketball_captain", "You were the star of the game tonight."},
        {"txt_story_5_2_mentor", "You have come a long way. I'm proud of you."},
        {"txt_story_5_3_player", "Time to pick a new outfit for the next show!"},
        {"txt_story_6_1_Judge", "What a show! The crowd loved it."},
        {"txt_story_6_2_player", "Thank you! We worked hard for it."},
        {"txt_traning_to_clinic", "Ouch, I got hurt in training. Off to the clinic!"},
        {"txt_traning_to_spa", "Training is tiring. Time to relax at the spa!"},
        {"txt_traning_to_hairsalon", "My hair is a mess after training. Off to the hair salon!"},
        {"txt_traning_to_ice_skating", "Good training! Let's go ice skating."},
        {"txt_message_9.1", "What a great photo!"},
        {"txt_message_9.2", "You look like a star!"},
        {"txt_message_9.3", "This one is my favourite."},
        {"txt_message_9.4", "Perfect for the cover!"},
        {"txt_vote_clip_by", "Clip by "},
        {"txt_prompt_title_info", "Info"},
        {"txt_prompt_button_ok", "OK"},
        {"txt_prompt_button_cancel", "Cancel"},
        {"txt_permission_open_settings", "Settings"},
        {"txt_permission_rationale_pick_from_gallery", "The game needs access to your photos to pick a picture."},
        {"txt_permission_rationale_use_camera", "The game needs the camera to take a photo."},
        {"txt_permission_rationale_save_photo", "The game needs access to your photos to save this picture."},
    };
}
