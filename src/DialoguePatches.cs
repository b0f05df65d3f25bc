/*
 * Harmony prefixes swap NPC dialogue for lines keyed on the character's id plus the tile it is
 * currently drawn with, using NPCDialoguePlugin.TileKey. Each prefix sets __result and returns
 * false only when it found a line. In every other case it returns true so the game's own method
 * runs, and any exception also falls back that way. Reactions.Find picks a row in the "unique"
 * dialog sheet: the tile-specific row first, then the plain id row. Reactions.Line then chooses
 * one entry from that row and formats it.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;


[HarmonyPatch(typeof(Chara), "GetTopicText")]
internal static class PatchGetTopicText
{
    // Replaces the topic text with a random line from the "npc_<key>" chara text
    // row when one exists for the displayed visual.
    private static bool Prefix(Chara __instance, string topic, ref string __result)
    {
        try
        {
            // A character under ConTransmuteHuman always keeps the game's original topic text.
            if (__instance.GetCondition<ConTransmuteHuman>() != null)
            {
                return true;
            }

            // TileKey is null when no tile is displayed or a replacer is drawn, so the original
            // text is used.
            string key = NPCDialoguePlugin.TileKey(__instance);
            if (key == null)
            {
                return true;
            }

            SourceCharaText.Row dialogText;
            // For id "farmer" drawn with tile 1200, the row looked up is "npc_farmer@1200".
            if (!EClass.sources.charaText.map.TryGetValue("npc_" + key, out dialogText) || dialogText == null)
            {
                return true;
            }

            string lines = dialogText.GetText(topic, true);
            if (string.IsNullOrEmpty(lines))
            {
                return true;
            }

            // RandomLine returns null when the text holds only empty rows.
            string line = NPCDialoguePlugin.RandomLine(lines);
            if (line == null)
            {
                return true;
            }
            // Returning false after setting __result skips the original method.
            __result = line;
            return false;
        }
        catch (Exception)
        {
            // Any failure in the lookup falls back to the original text instead of breaking
            // dialogue.
            return true;
        }
    }
}


// Looks up rows "<key>/<topic>" (displayed visual first, then id) in the
// "unique" dialog sheet and builds a random line from them.
public static class Reactions
{
    /// <summary>
    /// Returns a row id or null. Checking the tile key first lets a sprite-specific row win over
    /// the id-wide row.
    /// </summary>
    public static string Find(Chara c, string topic)
    {
        if (c == null || string.IsNullOrEmpty(topic) || c.GetCondition<ConTransmuteHuman>() != null)
        {
            return null;
        }

        Dictionary<string, Dictionary<string, string>> sheet = Lang.GetDialogSheet("unique").map;
        string viewed = NPCDialoguePlugin.TileKey(c);
        if (viewed != null && sheet.ContainsKey(viewed + "/" + topic))
        {
            return viewed + "/" + topic;
        }
        if (sheet.ContainsKey(c.id + "/" + topic))
        {
            return c.id + "/" + topic;
        }
        return null;
    }

    /// <summary>
    /// Expects rowId to come from Find. It picks a random entry, runs ConvertDrama, removes braces
    /// and puts the simple name in place of "#me".
    /// </summary>
    public static string Line(Chara c, string rowId, bool stripPun)
    {
        string[] lines = Lang.GetDialog("unique", rowId);
        string line = lines[EClass.rnd(lines.Length)];
        line = GameLang.ConvertDrama(line, c).Replace("{", "").Replace("}", "").Replace("#me", c.NameSimple);
        if (stripPun && Lang.setting.stripPuns)
        {
            line = line.StripLastPun();
        }
        return line;
    }
}

[HarmonyPatch(typeof(Card), "GetTalkText")]
internal static class PatchGetTalkText
{
    private static bool Prefix(Card __instance, string idTopic, bool stripPun, ref string __result)
    {
        try
        {
            // A Card that is not a Chara gives null here, and Find then returns null, so the
            // original runs.
            Chara c = __instance as Chara;
            string rowId = Reactions.Find(c, idTopic);
            if (rowId == null)
            {
                return true;
            }
            string line = Reactions.Line(c, rowId, stripPun);
            // && binds tighter than ||: the line is bracketed when the character lacks human
            // speech, or is dead or sleeping while alive in the current zone.
            if (!c.IsHumanSpeak || c.IsDeadOrSleeping && c.IsAliveInCurrentZone)
            {
                if (!line.StartsWith("(") && !line.StartsWith("*"))
                {
                    line = "(" + line + ")";
                }
                // A full stop just before the closing bracket is dropped, so "。)" becomes ")".
                line = line.Replace("。)", ")");
            }
            __result = line;
            return false;
        }
        catch (Exception)
        {
            return true;
        }
    }
}

[HarmonyPatch(typeof(DramaCustomSequence), "GetText")]
internal static class PatchGetText
{
    // Replaces "general" and "rumor" sheet texts with unique rows when present.
    // Custom talk topics of the manager are left alone.
    private static bool Prefix(DramaCustomSequence __instance, Chara c, string idSheet, string idTopic, ref string __result)
    {
        try
        {
            if ((idSheet != "general" && idSheet != "rumor") || string.IsNullOrEmpty(idTopic))
            {
                return true;
            }
            if (__instance.manager != null && __instance.manager.customTalkTopics.ContainsKey(idTopic))
            {
                return true;
            }

            // The sheet and topic are joined with ".", so a rumor topic "x" looks up
            // "<key>/rumor.x".
            string rowId = Reactions.Find(c, idSheet + "." + idTopic);
            if (rowId == null)
            {
                return true;
            }
            __result = Reactions.Line(c, rowId, false);
            return false;
        }
        catch (Exception)
        {
            return true;
        }
    }
}

[HarmonyPatch(typeof(DramaCustomSequence), "GetRumor")]
internal static class PatchGetRumor
{
    // For characters with interest left, uses the "unique" sheet topic keyed
    // on the displayed visual when the sequence has it.
    private static bool Prefix(DramaCustomSequence __instance, Chara c, ref string __result)
    {
        try
        {
            // Characters with no interest left keep the original rumor.
            if (c == null || c.interest <= 0)
            {
                return true;
            }
            string key = NPCDialoguePlugin.TileKey(c);
            if (key == null || !__instance.HasTopic("unique", key))
            {
                return true;
            }
            // PatchGetText also intercepts this call, but with sheet "unique" it returns true at
            // once, so the original GetText runs.
            __result = __instance.GetText(c, "unique", key);
            return false;
        }
        catch (Exception)
        {
            return true;
        }
    }
}
