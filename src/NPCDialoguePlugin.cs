using System;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;

[BepInPlugin("npcdialogue.generic.talk.plugin", "NPC Dialogue per-sprite lines", "1.0.0")]
public class NPCDialoguePlugin : BaseUnityPlugin
{
    private void Awake()
    {
        new Harmony("npcdialogue.generic.talk.plugin").PatchAll(typeof(NPCDialoguePlugin).Assembly);
        Logger.LogInfo("NPCDialogue: per-sprite dialogue patches applied");
    }

    // Returns the tile number of the visual the game is actually rendering,
    // or 0 when there is none or a replacer is drawn instead. In snow-covered
    // zones the snow tiles are used when the row has them.
    public static int DisplayedTile(Chara c)
    {
        if (c == null || c.source == null || c.sourceCard == null)
        {
            return 0;
        }
        if (c.renderer != null && c.renderer.replacer != null)
        {
            return 0;
        }

        int[] snow = c.source._tiles_snow;
        int[] render = c.sourceCard._tiles;
        if (snow != null && snow.Length > 0 && EClass._zone != null && EClass._zone.IsSnowCovered)
        {
            return Value(c.source.tiles_snow, snow, Index(c, snow.Length));
        }
        if (render == null || render.Length == 0)
        {
            return 0;
        }
        return Value(c.sourceCard.tiles, render, Index(c, render.Length));
    }

    // The tile index is the skin when one is set (or the skin is static);
    // otherwise it is derived from the uid and the gender.
    private static int Index(Chara c, int count)
    {
        if (count <= 1)
        {
            return 0;
        }
        // Even slot by uid, plus one for female: uid 7 with count 4 gives 7 % 4 = 3, then 3 / 2 *
        // 2 = 2, so 2 for male and 3 for female.
        int index = c.idSkin != 0 || c.source.staticSkin ? c.idSkin : c.uid % count / 2 * 2 + (c.IsMale ? 0 : 1);
        // With an odd count the female offset can overshoot: count 5 with uid % 5 = 4 gives 5,
        // which falls back to 0.
        return index >= 0 && index < count ? index : 0;
    }

    // A missing frame falls back to the render sheet's frame.
    private static int Value(int[] sheet, int[] render, int index)
    {
        // The index always lies within render, so only the sheet needs a length check.
        return sheet != null && index < sheet.Length ? sheet[index] : render[index];
    }

    // Keys lines on id + displayed tile. Returns null when no tile is displayed.
    public static string TileKey(Chara c)
    {
        int tile = DisplayedTile(c);
        // Tile 0 doubles as "nothing displayed", so it never forms a key.
        return tile == 0 ? null : c.id + "@" + tile;
    }

    // Picks one random non-empty line from newline-separated text.
    public static string RandomLine(string text)
    {
        List<string> rows = new List<string>();
        // Splitting on each newline character leaves empty pieces between CR and LF. Those are
        // dropped below.
        foreach (string row in text.Split(Environment.NewLine.ToCharArray()))
        {
            if (row.Length > 0)
            {
                rows.Add(row);
            }
        }
        if (rows.Count == 0)
        {
            return null;
        }
        // At least one row is present here.
        return rows[EClass.rnd(rows.Count)];
    }
}
