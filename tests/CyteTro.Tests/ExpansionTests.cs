using System;
using System.IO;
using System.Linq;
using RenneTo.MusicEditor.Core;
using Xunit;

public class ExpansionTests
{
    private static ShortcutTextExpansion Expansion(string shortcut, params string[] texts)
    {
        return new ShortcutTextExpansion(shortcut, texts.Select(text => new ExpansionPair(text)));
    }

    [Fact]
    public void AnExpansionSetIsReadFromItsFolderAndLooksUpShortcutsIgnoringCase()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "1.json"), JsonHelper.Serialize(new ShortcutTextExpansions(new[] { Expansion("sa", "sa-ri"), Expansion("pa", "pa-da") }), false));
        File.WriteAllText(Path.Combine(folder, "2.json"), JsonHelper.Serialize(new ShortcutTextExpansions(new[] { Expansion("SA", "other"), Expansion("ni", "ni-sa") }), false));

        ShortcutTextExpansions set = ShortcutTextExpansions.LoadFolder(folder);
        Directory.Delete(folder, true);

        var byShortcut = set.ToPairDictionary();
        Assert.Equal(3, byShortcut.Count);
        Assert.Equal("sa-ri", byShortcut["Sa"].Single().ExpansionText);
        Assert.Equal("ni-sa", byShortcut["NI"].Single().ExpansionText);
    }

    [Fact]
    public void AddRefusesAShortcutThatDiffersOnlyInCase()
    {
        ShortcutTextExpansions set = new ShortcutTextExpansions(new[] { Expansion("abc", "x") });

        Assert.False(set.Add(Expansion("ABC", "y")));
        Assert.True(set.Add(Expansion("abd", "y")));
        Assert.Equal(new[] { "abc", "abd" }, set.Pairs.Select(p => p.Shortcut));
        Assert.Throws<ArgumentNullException>(() => set.Add((ShortcutTextExpansion)null));
    }

    [Fact]
    public void ReplaceChangesOnlyAShortcutThatExists()
    {
        ShortcutTextExpansions set = new ShortcutTextExpansions(new[] { Expansion("Abc", "x") });

        Assert.False(set.Replace(Expansion("zz", "y")));
        Assert.True(set.Replace(Expansion("ABC", "y", "z")));
        Assert.Equal("Abc", set.Pairs.Single().Shortcut);
        Assert.Equal(new[] { "y", "z" }, set.Pairs.Single().Expansions.Select(p => p.ExpansionText));
    }

    [Theory]
    [InlineData("a", "A")]
    [InlineData("7", "7")]
    [InlineData(null, null)]
    public void AKeyPressIsOneLetterOrDigitStoredInUpperCase(string key, string stored)
    {
        Assert.Equal(stored, new ExpansionPair("x") { KeyPress = key }.KeyPress);
    }

    [Theory]
    [InlineData("ab")]
    [InlineData("")]
    [InlineData("é")]
    public void AnyOtherKeyPressIsRejected(string key)
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => new ExpansionPair("x") { KeyPress = key });
    }
}
