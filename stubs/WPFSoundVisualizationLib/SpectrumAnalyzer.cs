// Stand-in for the WPFSoundVisualizationLib spectrum analyser, a renderer that no registry serves
// (see README.md). A plain control that draws no spectrum: it only takes the player it is given.
using System.Windows.Controls;

namespace WPFSoundVisualizationLib
{
    /// <summary>
    /// The player a spectrum analyser registers; the stand-in reads nothing from it.
    /// </summary>
    public interface ISpectrumPlayer
    {
    }

    public class SpectrumAnalyzer : Control
    {
        private ISpectrumPlayer soundPlayer;

        public void RegisterSoundPlayer(ISpectrumPlayer soundPlayer)
        {
            this.soundPlayer = soundPlayer;
        }
    }
}
