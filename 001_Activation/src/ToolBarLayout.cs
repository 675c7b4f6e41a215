using System.Collections.Generic;
using System.Windows.Controls;
using ProtoBuf;

[ProtoContract]
public sealed class ToolBarLayout
{
    [ProtoMap(DisableMap = true)]
    [ProtoMember(1)]
    private readonly Dictionary<string, BandPosition> bands = new Dictionary<string, BandPosition>();

    public ToolBarLayout(ToolBarTray tray)
    {
        if (tray != null)
        {
            foreach (ToolBar toolBar in tray.ToolBars)
            {
                // Toolbars with the same Name share one entry, and the last one wins.
                bands[toolBar.Name] = new BandPosition(toolBar.Band, toolBar.BandIndex);
            }
        }
    }

    /// <summary>
    /// Callers must check Found because a missing name returns (false, -1, -1).
    /// </summary>
    public (bool Found, int Band, int BandIndex) GetBand(string name)
    {
        if (bands.TryGetValue(name, out BandPosition position))
        {
            return (true, position.Band, position.BandIndex);
        }
        return (false, -1, -1);
    }

    public void RestoreLayout(ToolBarTray tray)
    {
        // Unlike the constructor, this needs a non-null tray. Toolbars missing from the saved
        // layout keep their current positions.
        foreach (ToolBar toolBar in tray.ToolBars)
        {
            if (!bands.TryGetValue(toolBar.Name, out BandPosition position))
                continue;

            toolBar.Band = position.Band;
            toolBar.BandIndex = position.BandIndex;
        }
    }

    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    private struct BandPosition
    {
        [ProtoMember(1)]
        public int Band;

        [ProtoMember(2)]
        public int BandIndex;

        public BandPosition(int band = -1, int bandIndex = -1)
        {
            Band = band;
            BandIndex = bandIndex;
        }
    }
}
