// The start: does the loader's part (create the plug-in, call its Awake) and the game's
// (rows in its sheets, then two characters asked for their texts).
using System;
using System.Collections.Generic;
using System.Reflection;

typeof(NPCDialoguePlugin).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new NPCDialoguePlugin(), null);

void Row(string sheet, string id, string text) => Lang.GetDialogSheet(sheet).map[id] = new Dictionary<string, string> { { "text", text } };
void Topic(string id, string text) => EClass.sources.charaText.map[id] = new SourceCharaText.Row { texts = { { "calm", text } } };

// The farmer has rows for his displayed tile 12; the guard has only the game's own texts.
Chara farmer = new Chara { id = "farmer", NameSimple = "Rolf", interest = 1, source = { tiles = new[] { 12 }, _tiles = new[] { 12 } } };
Chara guard = new Chara { id = "guard", interest = 1, source = { tiles = new[] { 30 }, _tiles = new[] { 30 } } };
Topic("npc_farmer@12", "Fine weather for the crops.");
Row("unique", "farmer@12/hello", "{Hello}, I am #me.");
Row("unique", "farmer@12/general.weather", "Rain is coming, I can smell it.");
Row("unique", "farmer@12", "They say the old well is haunted.");
Topic("guard", "Move along.");
Row("talk", "hello", "Halt! Who goes there?");
Row("general", "weather", "Cold today.");
Row("rumor", "default", "Nothing to report.");

DramaCustomSequence drama = new DramaCustomSequence();
foreach (Chara c in new[] { farmer, guard })
{
    Console.WriteLine(c.id + " topic: " + c.GetTopicText("calm"));
    Console.WriteLine(c.id + " talk: " + c.GetTalkText("hello", false));
    Console.WriteLine(c.id + " general: " + drama.GetText(c, "general", "weather"));
    Console.WriteLine(c.id + " rumor: " + drama.GetRumor(c));
}
