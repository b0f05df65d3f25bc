// Stand-in for the game that loads the plug-in: only what the plug-in calls, holding plain data.
// The four methods the plug-in patches compute the game's own text from that data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

public class EClass
{
    public static Zone _zone = new Zone();
    public static SourceManager sources = new SourceManager();
    private static readonly Random random = new Random();

    public static int rnd(int max)
    {
        return max <= 0 ? 0 : random.Next(max);
    }
}

public class Zone
{
    public bool IsSnowCovered;
}

public class SourceManager
{
    public SourceCharaText charaText = new SourceCharaText();
}

public class SourceCharaText
{
    public Dictionary<string, Row> map = new Dictionary<string, Row>();

    public class Row
    {
        // Texts by topic: calm, fov, aggro, dead, kill, ...
        public Dictionary<string, string> texts = new Dictionary<string, string>();

        public string GetText(string id, bool returnNull)
        {
            string text;
            return texts.TryGetValue(id, out text) ? text : returnNull ? null : "";
        }
    }
}

public class CardRow
{
    public int[] tiles, _tiles, tiles_snow, _tiles_snow;
    public bool staticSkin;
}

public class CardRenderer
{
    public object replacer;
}

public class Condition
{
}

public class ConTransmuteHuman : Condition
{
}

public class Card
{
    // The game's own talk text: a line of the "talk" dialog sheet's row for the topic.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetTalkText(string idTopic, bool stripPun)
    {
        string line = Lang.Pick(Lang.GetDialog("talk", idTopic));
        return stripPun && Lang.setting.stripPuns && line != null ? line.StripLastPun() : line;
    }
}

public class Chara : Card
{
    public string id, NameSimple;
    public int uid, idSkin, interest;
    public bool IsMale, IsHumanSpeak = true, IsDeadOrSleeping, IsAliveInCurrentZone = true;
    public CardRow source = new CardRow();
    public CardRenderer renderer = new CardRenderer();
    public List<Condition> conditions = new List<Condition>();

    public CardRow sourceCard => source;

    public T GetCondition<T>() where T : Condition
    {
        return conditions.OfType<T>().FirstOrDefault();
    }

    // The game's own topic text: a line of the chara text row of the character's id.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetTopicText(string topic)
    {
        SourceCharaText.Row row;
        string text = EClass.sources.charaText.map.TryGetValue(id, out row) ? row.GetText(topic, true) : null;
        return text == null ? null : Lang.Pick(text.Split('\n'));
    }
}

public class LangSetting
{
    public bool stripPuns;
}

public class DialogSheet
{
    // Rows by id; each row's text stands in its "text" column.
    public Dictionary<string, Dictionary<string, string>> map = new Dictionary<string, Dictionary<string, string>>();
}

public class Lang
{
    public static LangSetting setting = new LangSetting();
    private static readonly Dictionary<string, DialogSheet> sheets = new Dictionary<string, DialogSheet>();

    public static DialogSheet GetDialogSheet(string id)
    {
        DialogSheet sheet;
        if (!sheets.TryGetValue(id, out sheet))
        {
            sheets[id] = sheet = new DialogSheet();
        }
        return sheet;
    }

    public static string[] GetDialog(string idSheet, string idTopic)
    {
        Dictionary<string, string> row;
        return GetDialogSheet(idSheet).map.TryGetValue(idTopic, out row) ? row["text"].Split('\n') : new string[0];
    }

    // A random one of the lines, or null when there is none.
    public static string Pick(string[] lines)
    {
        return lines.Length == 0 ? null : lines[EClass.rnd(lines.Length)];
    }
}

public class GameLang
{
    // The stand-in's texts hold no drama tags, so there is nothing to convert.
    public static string ConvertDrama(string text, Chara c)
    {
        return text;
    }
}

public static class TextExtensions
{
    public static string StripLastPun(this string s)
    {
        return s.Length > 0 && char.IsPunctuation(s[s.Length - 1]) ? s.Substring(0, s.Length - 1) : s;
    }
}

public class DramaManager
{
    public Dictionary<string, string> customTalkTopics = new Dictionary<string, string>();
}

public class DramaCustomSequence
{
    public DramaManager manager = new DramaManager();

    // The game's own text: a line of the sheet's row for the topic.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetText(Chara c, string idSheet, string idTopic)
    {
        return Lang.Pick(Lang.GetDialog(idSheet, idTopic));
    }

    // The game's own rumor: a line of the "rumor" sheet's "default" row.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetRumor(Chara c)
    {
        return GetText(c, "rumor", "default");
    }

    public bool HasTopic(string idSheet, string idTopic)
    {
        return Lang.GetDialogSheet(idSheet).map.ContainsKey(idTopic);
    }
}
