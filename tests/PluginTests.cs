using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using Xunit;

// One class, so the tests run one after another over the stand-ins' static data.
public class PluginTests
{
    static PluginTests()
    {
        // Only an instance and the method are needed, since Awake is private; a missing method
        // would make GetMethod return null and fail here.
        typeof(NPCDialoguePlugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new NPCDialoguePlugin(), null);
    }

    public PluginTests()
    {
        // xUnit builds a new instance per test, so this clears rows an earlier test left behind;
        // otherwise a later test could get that text instead of the game's.
        EClass.sources.charaText.map.Clear();
        foreach (string sheet in new[] { "unique", "talk", "general", "rumor" })
        {
            Lang.GetDialogSheet(sheet).map.Clear();
        }
        EClass._zone.IsSnowCovered = false;
        Lang.setting.stripPuns = false;
    }

    /// <summary>
    /// Both tile arrays hold the same tile, so the displayed tile is that value, as in "a@5".
    /// NameSimple is what "#me" becomes, and interest 1 keeps rumors from the plugin.
    /// </summary>
    private static Chara Make(string id, int tile) => new Chara { id = id, NameSimple = "Ann", interest = 1, source = { tiles = new[] { tile }, _tiles = new[] { tile } } };

    private static void Row(string sheet, string id, string text) => Lang.GetDialogSheet(sheet).map[id] = new Dictionary<string, string> { { "text", text } };

    private static void Topic(string id, string text) => EClass.sources.charaText.map[id] = new SourceCharaText.Row { texts = { { "calm", text } } };

    [Fact]
    public void AwakePatchesTheFourGameMethods()
    {
        // Each patched method must list the plugin's Harmony id among its patch owners.
        foreach (MethodBase method in new MethodBase[] { AccessTools.Method(typeof(Chara), "GetTopicText"), AccessTools.Method(typeof(Card), "GetTalkText"), AccessTools.Method(typeof(DramaCustomSequence), "GetText"), AccessTools.Method(typeof(DramaCustomSequence), "GetRumor") })
        {
            Assert.Contains("npcdialogue.generic.talk.plugin", Harmony.GetPatchInfo(method).Owners);
        }
    }

    [Fact]
    public void TopicTextComesFromTheTileRowElseTheGame()
    {
        // The row's text is split on line breaks and either line may come back. "b" has no
        // "npc_b@5" row, so its game row answers.
        Topic("npc_a@5", "one\ntwo");
        Topic("b", "game");
        Assert.Contains(Make("a", 5).GetTopicText("calm"), new[] { "one", "two" });
        Assert.Equal("game", Make("b", 5).GetTopicText("calm"));
    }

    [Fact]
    public void TalkTextPrefersTheTileRowThenTheIdRow()
    {
        // Tile 5 uses the "a@5/hi" row, where braces are dropped and "#me" becomes "Ann". Tile 6
        // has no tile row, so it falls back to "a/hi".
        Row("unique", "a@5/hi", "{Hi} #me");
        Row("unique", "a/hi", "id row");
        Assert.Equal("Hi Ann", Make("a", 5).GetTalkText("hi", false));
        Assert.Equal("id row", Make("a", 6).GetTalkText("hi", false));
    }

    [Fact]
    public void ConversationTextComesFromTheGeneralAndRumorRows()
    {
        Row("unique", "a@5/general.w", "general row");
        Row("unique", "a@5/rumor.w", "rumor row");
        DramaCustomSequence drama = new DramaCustomSequence();
        Assert.Equal("general row", drama.GetText(Make("a", 5), "general", "w"));
        Assert.Equal("rumor row", drama.GetText(Make("a", 5), "rumor", "w"));
    }

    [Fact]
    public void RumorComesFromTheTileTopic()
    {
        // A rumor reads the bare "<id>@<tile>" row, with no topic suffix.
        Row("unique", "a@5", "tile rumor");
        Assert.Equal("tile rumor", new DramaCustomSequence().GetRumor(Make("a", 5)));
    }

    /// <summary>
    /// In order, the columns are skin, static skin, uid, male, tiles, render tiles, snow tiles and
    /// expected key. Row three expects the fourth of four tiles for a female with uid 7, while five
    /// tiles with uid 4 give the first. In row five, skin 1 is past the single source tile and 21
    /// is the second render tile.
    /// </summary>
    [Theory]
    [InlineData(1, false, 0, true, new[] { 10, 11, 12, 13 }, new[] { 20, 21, 22, 23 }, null, "a@11")]
    [InlineData(0, true, 3, true, new[] { 10, 11, 12, 13 }, null, null, "a@10")]
    [InlineData(0, false, 7, false, new[] { 10, 11, 12, 13 }, null, null, "a@13")]
    [InlineData(0, false, 4, false, new[] { 10, 11, 12, 13, 14 }, null, null, "a@10")]
    [InlineData(1, false, 0, true, new[] { 10 }, new[] { 20, 21 }, null, "a@21")]
    [InlineData(0, false, 0, true, new[] { 10 }, null, new[] { 40 }, "a@40")]
    public void DisplayedTileFollowsSkinUidGenderFramesAndSnow(int idSkin, bool staticSkin, int uid, bool male, int[] tiles, int[] render, int[] snow, string key)
    {
        EClass._zone.IsSnowCovered = snow != null;
        // With no render tiles given, the render array defaults to the source tiles.
        Chara c = new Chara { id = "a", idSkin = idSkin, uid = uid, IsMale = male, source = { staticSkin = staticSkin, tiles = tiles, _tiles = render ?? tiles, tiles_snow = snow, _tiles_snow = snow } };
        Assert.Equal(key, NPCDialoguePlugin.TileKey(c));
    }

    [Fact]
    public void GameTextStaysForAReplacerLineBreaksOrATransmutedCharacter()
    {
        Topic("a", "game");
        Topic("npc_a@5", "tile");
        // A row made only of a line break counts as no text.
        Topic("npc_a@6", "\n");
        Row("talk", "hi", "game talk");
        Row("unique", "a@5/hi", "tile talk");
        Chara replaced = Make("a", 5);
        // Any non-null replacer is enough to keep the game's text.
        replaced.renderer.replacer = new object();
        Chara transmuted = Make("a", 5);
        transmuted.conditions.Add(new ConTransmuteHuman());
        Assert.Equal("game", replaced.GetTopicText("calm"));
        Assert.Equal("game", Make("a", 6).GetTopicText("calm"));
        Assert.Equal("game", transmuted.GetTopicText("calm"));
        Assert.Equal("game talk", transmuted.GetTalkText("hi", false));
    }

    /// <summary>
    /// In row three, a dead or sleeping speaker loses the closing "。" and is bracketed. In row
    /// four, a speaker not alive in the zone keeps the text unchanged.
    /// </summary>
    [Theory]
    [InlineData(false, false, true, false, "hi", "(hi)")]
    [InlineData(true, true, true, false, "*yawn*", "*yawn*")]
    [InlineData(true, true, true, false, "ね。", "(ね)")]
    [InlineData(true, true, false, false, "hi.", "hi.")]
    [InlineData(true, false, true, true, "hi.", "hi")]
    public void TalkIsBracketedAndStrippedByState(bool humanSpeak, bool deadOrSleeping, bool alive, bool stripPuns, string text, string expected)
    {
        Lang.setting.stripPuns = stripPuns;
        Row("unique", "a/hi", text);
        Chara c = new Chara { id = "a", IsHumanSpeak = humanSpeak, IsDeadOrSleeping = deadOrSleeping, IsAliveInCurrentZone = alive };
        // Passing true turns on the bracketing and stripping; the other tests pass false.
        Assert.Equal(expected, c.GetTalkText("hi", true));
    }

    [Fact]
    public void DramaKeepsTheGamesTextForCustomTopicsOtherSheetsAndNoInterest()
    {
        Row("unique", "a@5/general.w", "tile");
        Row("unique", "a@5/other.w", "tile");
        Row("unique", "a@5", "tile");
        Row("general", "w", "game");
        Row("other", "w", "game");
        Row("rumor", "default", "game");
        DramaCustomSequence drama = new DramaCustomSequence();
        Chara bored = Make("a", 5);
        // With no interest left, the rumor comes from the game's "default" row.
        bored.interest = 0;
        Assert.Equal("game", drama.GetRumor(bored));
        Assert.Equal("game", drama.GetText(Make("a", 5), "other", "w"));
        // An empty custom topic entry for "w" is enough to keep the game's general text.
        drama.manager.customTalkTopics["w"] = "";
        Assert.Equal("game", drama.GetText(Make("a", 5), "general", "w"));
    }
}
