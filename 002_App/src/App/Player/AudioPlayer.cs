using System;
using System.ComponentModel;
using System.Windows.Threading;
using NAudio.Wave;
using WPFSoundVisualizationLib;

namespace App.Player
{
    /// <summary>
    /// Plays one audio file through NAudio. Positions and lengths are in seconds. While playing, a
    /// timer on the owner's dispatcher reports the position every interval and, with Repeat set,
    /// jumps back to SelectionBegin once the position leaves the selection. Stop is a pause that
    /// rewinds, so the output only stops by itself at the end of the track, which is then reported
    /// through the handler given to a(EventHandler).
    /// </summary>
    internal sealed class AudioPlayer : ISpectrumPlayer, INotifyPropertyChanged, IDisposable
    {
        private readonly Dispatcher dispatcher;
        private readonly DispatcherTimer timer;
        private AudioFileReader reader;
        private WaveOutEvent output;
        private event EventHandler ended;

        public event PropertyChangedEventHandler PropertyChanged;

        public AudioPlayer(Dispatcher dispatcher, int interval)
        {
            this.dispatcher = dispatcher;
            timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher) { Interval = TimeSpan.FromMilliseconds(interval) };
            timer.Tick += Timer_Tick;
        }

        public TimeSpan SelectionBegin { get; set; }
        public TimeSpan SelectionEnd { get; set; }
        public bool Repeat { get; set; }

        public bool IsPlaying => output != null && output.PlaybackState == PlaybackState.Playing;

        public bool CanPlay => reader != null;

        public double ChannelLength => reader == null ? 0 : reader.TotalTime.TotalSeconds;

        public double ChannelPosition
        {
            get { return reader == null ? 0 : reader.CurrentTime.TotalSeconds; }
            set
            {
                if (reader != null)
                    reader.CurrentTime = TimeSpan.FromSeconds(value);
            }
        }

        /// <summary>Adds a handler for the end of the track.</summary>
        public void AddEndedHandler(EventHandler handler)
        {
            ended += handler;
        }

        /// <summary>Opens a file, replacing the one open before.</summary>
        public void Open(string path)
        {
            Close();
            reader = new AudioFileReader(path);
            output = new WaveOutEvent();
            output.PlaybackStopped += Output_PlaybackStopped;
            output.Init(reader);
        }

        /// <summary>Plays.</summary>
        public void Play()
        {
            output?.Play();
            timer.Start();
        }

        /// <summary>Pauses.</summary>
        public void Pause()
        {
            output?.Pause();
            timer.Stop();
        }

        /// <summary>Stops and rewinds.</summary>
        public void Stop()
        {
            Pause();
            ChannelPosition = 0;
        }

        public void Dispose()
        {
            timer.Stop();
            Close();
        }

        private void Close()
        {
            output?.Dispose();
            reader?.Dispose();
            output = null;
            reader = null;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (!IsPlaying)
                return;
            if (Repeat && (reader.CurrentTime >= SelectionEnd || reader.CurrentTime < SelectionBegin))
                reader.CurrentTime = SelectionBegin;
            // The control reads the position change under this same hidden name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(StringResolver.GetString(1913273729)));
        }

        /// <summary>
        /// Raised at the end of the track and when an output is disposed; only the output still in
        /// use reports the end of the track.
        /// </summary>
        private void Output_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (sender == output)
                {
                    timer.Stop();
                    ended?.Invoke(this, EventArgs.Empty);
                }
            }));
        }
    }
}
