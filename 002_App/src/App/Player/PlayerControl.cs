/*
 * Hosts a media player that plays video through a MediaElement or audio through an AudioPlayer,
 * choosing per file by whether MediaInfo reports any video track. Files come from a file dialog,
 * from a single dropped file with a known extension, or from a drop-down built from the playlist
 * provider; OpenMedia resets the A–B section, raises FileChanged and queues Play. The position is
 * mirrored on a slider in 50 ms steps: a 50 ms timer feeds it for video, player property changes
 * feed it for audio, and user moves on the slider seek back. A section given in milliseconds
 * drives looping, through the timer for video and the player's own repeat for audio. While any
 * other entry in the host window reports playing, this control cannot start playback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using MediaInfoDotNet;
using Microsoft.Win32;
using Syncfusion.Windows.Tools.Controls;
using IPlaylistEntry = IMatchRule;

namespace App.Player
{
    /// <summary>
    /// Interaction logic for PlayerControl.xaml
    /// </summary>
    public sealed partial class PlayerControl : UserControl, IDisposable, IPlaylistEntry
    {
        /// <summary>
        /// Audio backend used whenever isVideo is false. It is set to null once Dispose has run.
        /// </summary>
        private AudioPlayer player;

        /// <summary>
        /// Raised from OnMediaChanged with the new path and the path that was loaded before it.
        /// </summary>
        public event EventHandler<MediaChangedEventArgs> FileChanged;

        /// <summary>
        /// Section bounds in milliseconds of media time. PositiveInfinity means the bound is unset,
        /// and every check in this class compares against that value.
        /// </summary>
        private double selectionStart = double.PositiveInfinity, selectionEnd = double.PositiveInfinity;
        /// <summary>
        /// Drives position updates and section looping for video only. Play and Pause start and
        /// stop it only on the video path.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Extensions accepted for drag and drop, compared case-insensitively and filled once by
        /// the static constructor.
        /// </summary>
        private static readonly HashSet<string> mediaExtensions;

        /// <summary>
        /// Other entries found in the host window, with this control excluded. It stays null when
        /// no such window is found, and TogglePlayPause_CanExecute then places no restriction.
        /// </summary>
        private List<IPlaylistEntry> otherEntries;
        private string currentFile;
        /// <summary>
        /// isDragging makes GetPosition return TimeSpan.MinValue, so no feed moves the slider while
        /// the user holds its thumb.
        /// </summary>
        private bool isPlaying, isDragging, isVideo;

        /// <summary>
        /// The player is created and wired before InitializeComponent, so the spectrum analyzer can
        /// register it. The final UpdateTimelineControls call sets the starting enabled states and
        /// pushes a cleared loop to the player.
        /// </summary>
        public PlayerControl()
        {
            player = new AudioPlayer(Dispatcher, 50);
            player.AddEndedHandler(AudioPlayer_Ended);
            player.PropertyChanged += AudioPlayer_PropertyChanged;

            InitializeComponent();

            timer.Interval = TimeSpan.FromMilliseconds(50);
            timer.Tick += Timer_Tick;
            selectionStartText.Text = string.Empty;
            selectionEndText.Text = string.Empty;
            spectrumAnalyzer.RegisterSoundPlayer(player);

            UpdateTimelineControls();
        }

        /// <summary>
        /// Splits a semicolon-separated extension list into the set that GetDroppedMediaFile
        /// checks.
        /// </summary>
        static PlayerControl()
        {
            string[] extensions;
            extensions = StringResolver.GetString(1913273649).Split(';');
            mediaExtensions = new HashSet<string>(extensions, StringComparer.OrdinalIgnoreCase);
        }

        public void AddMediaChangedHandler(EventHandler<MediaChangedEventArgs> handler)
        {
            FileChanged += handler;
        }

        public void RemoveMediaChangedHandler(EventHandler<MediaChangedEventArgs> handler)
        {
            FileChanged -= handler;
        }

        /// <summary>
        /// 取得取得檔案路徑清單的函式。
        /// </summary>
        public Func<IList<string>> GetPlaylistProvider()
        {
            return playlistProvider;
        }
        public void SetPlaylistProvider(Func<IList<string>> provider)
        {
            playlistProvider = provider;
        }
        /// <summary>
        /// Optional supplier of file paths for the drop-down. When it is null, opening the
        /// drop-down falls back to the file dialog.
        /// </summary>
        private Func<IList<string>> playlistProvider;

        /// <summary>
        /// For audio, mirrors the player's position on the slider when the changed property matches
        /// the resolved name. The slider holds milliseconds divided by 50, so 12,340 ms becomes
        /// 246.8.
        /// </summary>
        private void AudioPlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(StringResolver.GetString(1913273729), StringComparison.Ordinal))
            {
                var position = GetPosition();
                if (position != TimeSpan.MinValue)
                {
                    positionSlider.Value = position.TotalMilliseconds / 50;
                }
            }
        }

        /// <summary>
        /// Returns TimeSpan.MinValue while the slider is being dragged, and callers skip their work
        /// on that value. Video with no source or no known duration yields zero.
        /// </summary>
        private TimeSpan GetPosition()
        {
            if (isDragging)
                return TimeSpan.MinValue;
            if (isVideo && mediaElement.Source != null && mediaElement.NaturalDuration.HasTimeSpan && !isDragging)
            {
                return mediaElement.Position;
            }
            if (!isVideo)
            {
                return TimeSpan.FromSeconds(player.ChannelPosition);
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// The AudioPlayer position is in seconds, so milliseconds are divided by 1000. For
        /// example, 15,000 ms becomes 15.0.
        /// </summary>
        private void SetPosition(TimeSpan position)
        {
            if (isVideo)
            {
                mediaElement.Position = position;
            }
            else
            {
                player.ChannelPosition = position.TotalMilliseconds / 1000;
            }
        }

        /// <summary>
        /// Runs only while the timer is on, which is the video path. With an active section, a
        /// position at or past the end, or before the start, jumps back to the start. For a section
        /// of 2,000–5,000 ms, a position of 5,020 ms seeks to 2,000 ms. Exceptions are logged so
        /// that one failing tick does not escape the timer.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                var position = GetPosition();
                if (position != TimeSpan.MinValue)
                {
                    var sliderValue = position.TotalMilliseconds;
                    var loopSectionSpecified = IsRepeatActive();
                    if (loopSectionSpecified && (sliderValue >= selectionEnd || sliderValue < selectionStart))
                    {
                        if (!double.IsPositiveInfinity(selectionStart))
                        {
                            SetPosition(TimeSpan.FromMilliseconds(selectionStart));
                        }
                    }
                    positionSlider.Value = sliderValue / 50;
                }
            }
            catch (Exception exception)
            {
                AppLogger.ReportElementError(StringResolver.GetString(1913273755), exception, this);
            }
        }

        /// <summary>
        /// The video slider range is set here rather than in OpenMedia, because NaturalDuration is
        /// known only after the media opens.
        /// </summary>
        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            positionSlider.Minimum = 0;
            if (mediaElement.Source != null)
            {
                var duration = mediaElement.NaturalDuration;
                if (duration.HasTimeSpan)
                {
                    positionSlider.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds / 50;
                }
            }
            UpdateTimelineControls();
            e.Handled = true;
        }

        /// <summary>
        /// Logs the error and tells the user, naming the current file. The playing state is not
        /// changed here.
        /// </summary>
        private void MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            AppLogger.ReportException(e.ErrorException);
            MessageBox.Show(StringResolver.GetString(1913272896) + currentFile + StringResolver.GetString(1913272924) + Environment.NewLine + e.ErrorException.Message, StringResolver.GetString(1913272939), MessageBoxButton.OK, MessageBoxImage.Hand);
            e.Handled = true;
        }

        /// <summary>
        /// Stop also rewinds to zero and resets the slider.
        /// </summary>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            Stop();
            e.Handled = true;
        }

        private void AudioPlayer_Ended(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Accepts only a drop of exactly one file whose extension is in mediaExtensions. Anything
        /// else yields null.
        /// </summary>
        private static string GetDroppedMediaFile(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (filenames.Length == 1)
                {
                    if (mediaExtensions.Contains(System.IO.Path.GetExtension(filenames[0])))
                        return filenames[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Rejected drags get no effect and are left unhandled.
        /// </summary>
        private void Border_DragEnter(object sender, DragEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(GetDroppedMediaFile(e)))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// Only an accepted path is opened, and the event is marked handled first.
        /// </summary>
        private void Border_Drop(object sender, DragEventArgs e)
        {
            var filePath = GetDroppedMediaFile(e);
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                e.Handled = true;
                Dispatcher.Invoke(() => OpenMedia(filePath));
            }
        }

        /// <summary>
        /// Passing null makes OpenMedia show the file dialog.
        /// </summary>
        private void SplitButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.RoutedEvent != null)
                e.Handled = true;
            OpenMedia(null);
        }
        /// <param name="filePath">如果為 null，會顯示開啟檔案對話方塊。</param>
        private void OpenMedia(string filePath)
        {
            // A null or blank path shows the dialog. Only an explicit cancel returns early.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                var dialog = new OpenFileDialog { Filter = StringResolver.GetString(1913272834) };
                var dialogResult = dialog.ShowDialog();
                if (dialogResult.HasValue && !dialogResult.Value)
                    return;
                filePath = dialog.FileName;
            }
            if (!System.IO.File.Exists(filePath))
            {
                MessageBox.Show(StringResolver.GetString(1913273194), StringResolver.GetString(1913273101), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Any running playback is stopped before the backend may switch between video and
            // audio.
            if (isPlaying)
            {
                Stop();
            }
            isVideo = new MediaFile(filePath).Video.Count > 0;

            // The arguments are built before currentFile is overwritten, so they carry the
            // previous path.
            var message = new MediaChangedEventArgs(filePath, currentFile);
            currentFile = filePath;
            if (isVideo)
            {
                mediaElement.Visibility = Visibility.Visible;
                spectrumAnalyzer.Visibility = Visibility.Collapsed;
                mediaElement.Source = new Uri(filePath);
            }
            else
            {
                mediaElement.Visibility = Visibility.Collapsed;
                spectrumAnalyzer.Visibility = Visibility.Visible;
                player.Open(filePath);
                // ChannelLength is in seconds. For example, 180 s gives 180 × 1000 / 50 = 3,600
                // slider steps.
                positionSlider.Maximum = player.ChannelLength * 1000 / 50;
            }
            // Play is queued on the dispatcher, so the section reset and FileChanged in
            // OnMediaChanged run before playback starts.
            Dispatcher.BeginInvoke(new Action(Play));
            OnMediaChanged(message);
        }
        /// <summary>
        /// Clears both section bounds and the repeat toggle for the new file, refreshes the
        /// controls, then notifies subscribers.
        /// </summary>
        private void OnMediaChanged(MediaChangedEventArgs args)
        {
            UncheckRepeat();
            selectionStart = double.PositiveInfinity;
            selectionEnd = double.PositiveInfinity;
            selectionStartText.Text = string.Empty;
            selectionEndText.Text = string.Empty;
            UpdateTimelineControls();
            FileChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a playing control can always toggle to pause.
        /// Starting also needs loaded media and no other entry reporting IsMatch, so only one
        /// control in the window plays at a time.
        /// </summary>
        private void TogglePlayPause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isPlaying
                || (player.CanPlay
                || (isVideo && mediaElement != null && mediaElement.Source != null))
                && (otherEntries != null ? otherEntries.All(d => !d.IsMatch()) : true);
        }

        private void TogglePlayPause_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (isPlaying)
            {
                Pause();
                return;
            }
            Play();
        }

        private void Pause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isPlaying;
        }

        private void Pause_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Pause();
        }

        private void Stop_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = isPlaying;
        }

        private void Stop_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// For audio, the timer stays off because position updates come from the player's
        /// PropertyChanged.
        /// </summary>
        public void Play()
        {
            if (isVideo)
            {
                mediaElement.Play();
                timer.Start();
            }
            else
            {
                player.Play();
            }
            isPlaying = true;
        }

        public void Pause()
        {
            if (isVideo)
            {
                mediaElement.Pause();
                timer.Stop();
            }
            else
            {
                player.Pause();
            }
            isPlaying = false;
        }

        /// <summary>
        /// Rewinds to zero after stopping. InvalidateRequerySuggested refreshes the command states,
        /// because an end event from the media does not come from user input.
        /// </summary>
        public void Stop()
        {
            if (isVideo)
            {
                if (mediaElement.Source != null)
                {
                    mediaElement.Stop();
                }
                timer.Stop();
            }
            else
            {
                player.Stop();
            }
            isPlaying = false;
            SetPosition(TimeSpan.Zero);
            positionSlider.Value = 0;
            CommandManager.InvalidateRequerySuggested();
            UpdateTimelineControls();
        }

        /// <summary>
        /// Blocks the position feeds until the drag completes.
        /// </summary>
        private void PositionSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            isDragging = true;
        }

        /// <summary>
        /// Seeks once to the released value. For example, 300 steps × 50 is 15,000 ms.
        /// </summary>
        private void PositionSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            isDragging = false;
            SetPosition(TimeSpan.FromMilliseconds(positionSlider.Value * 50));
        }

        /// <summary>
        /// Seeks only when the slider is more than one 50 ms step away from the real position.
        /// Values set by the feeds match the position and cause no seek, while a user click far
        /// away does seek. While dragging, nothing happens here, and the seek waits for
        /// DragCompleted.
        /// </summary>
        private void PositionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var position = GetPosition();
            if (position != TimeSpan.MinValue)
            {
                var sliderValue = TimeSpan.FromMilliseconds(positionSlider.Value * 50);
                if (Math.Abs(position.Subtract(sliderValue).TotalMilliseconds) > 50)
                {
                    SetPosition(sliderValue);
                }
                positionText.Text = ConversionExtensions.FormatDuration(sliderValue, true);
            }
        }

        /// <summary>
        /// Sets the start at the current position. An end that now lies before the new start is
        /// cleared, which also turns repeat off.
        /// </summary>
        private void SetStartButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var position = GetPosition();
            double sliderValue = position.TotalMilliseconds;
            if (!double.IsInfinity(selectionEnd) && selectionEnd < sliderValue)
            {
                ClearSelectionEnd();
            }
            selectionStart = sliderValue;
            selectionStartText.Text = ConversionExtensions.FormatDuration(TimeSpan.FromMilliseconds(sliderValue), true);
            UpdateTimelineControls();
        }

        /// <summary>
        /// Mirror of SetStartButton_Click: a start that now lies after the new end is cleared.
        /// </summary>
        private void SetEndButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var position = GetPosition();
            double sliderValue = position.TotalMilliseconds;
            if (!double.IsInfinity(selectionStart) && selectionStart > sliderValue)
            {
                ClearSelectionStart();
            }
            selectionEnd = sliderValue;
            selectionEndText.Text = ConversionExtensions.FormatDuration(TimeSpan.FromMilliseconds(sliderValue), true);
            UpdateTimelineControls();
        }

        /// <summary>
        /// Does nothing when no start is set.
        /// </summary>
        private void ClearStartButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectionStart == double.PositiveInfinity)
                return;
            ClearSelectionStart();
            UpdateTimelineControls();
        }

        private void ClearEndButton_Click(object sender, RoutedEventArgs e)
        {
            if (selectionEnd == double.PositiveInfinity)
                return;
            ClearSelectionEnd();
            UpdateTimelineControls();
        }

        /// <summary>
        /// A disabled toggle counts as off, even if it remains checked.
        /// </summary>
        private bool IsRepeatActive()
        {
            return repeatToggle.IsEnabled ? repeatToggle.IsChecked.Value : false;
        }

        /// <summary>
        /// The value other entries consult when deciding whether they may start playback.
        /// </summary>
        public bool IsMatch()
        {
            return isPlaying;
        }

        private void UncheckRepeat()
        {
            if (IsRepeatActive())
            {
                repeatToggle.IsChecked = false;
            }
        }

        /// <summary>
        /// Unchecks repeat first, since the section is no longer complete.
        /// </summary>
        private void ClearSelectionStart()
        {
            UncheckRepeat();
            selectionStart = double.PositiveInfinity;
            selectionStartText.Text = string.Empty;
        }
        private void ClearSelectionEnd()
        {
            UncheckRepeat();
            selectionEnd = double.PositiveInfinity;
            selectionEndText.Text = string.Empty;
        }

        /// <summary>
        /// Set buttons need media with a known duration. Repeat can be enabled only when both
        /// bounds are set and start is before end, and each clear button shows only while its bound
        /// is set.
        /// </summary>
        private void UpdateTimelineControls()
        {
            bool canTimeline = (isVideo && mediaElement.Source != null && mediaElement.NaturalDuration.HasTimeSpan) || player.ChannelLength > 0;
            setStartButton.IsEnabled = setEndButton.IsEnabled = canTimeline;

            repeatToggle.IsEnabled = !double.IsInfinity(selectionStart) && !double.IsInfinity(selectionEnd) && selectionStart < selectionEnd;

            clearStartButton.Visibility = selectionStart == double.PositiveInfinity ? Visibility.Collapsed : Visibility.Visible;
            clearEndButton.Visibility = selectionEnd == double.PositiveInfinity ? Visibility.Collapsed : Visibility.Visible;
            // A changed section, or a toggle that can no longer be on, reaches the player's loop.
            RepeatToggle_Changed(repeatToggle, null);
        }

        /// <summary>
        /// Releases the player only on the disposing path. A later call finds null and does
        /// nothing.
        /// </summary>
        private void DisposePlayer(bool disposing)
        {
            if (player != null)
            {
                if (!disposing)
                    return;

                player.Dispose();
                player = null;
            }
        }
        /// <summary>
        /// Stops the timer first so no tick reaches the player after it is disposed.
        /// </summary>
        public void Dispose()
        {
            timer.Stop();
            DisposePlayer(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With no provider or an empty list, the drop-down is cancelled and the file dialog opens
        /// instead. Otherwise the menu is rebuilt on every opening, with one item per path.
        /// </summary>
        private void SplitButton_DropDownOpening(object sender, CancelEventArgs e)
        {
            IList<string> files = GetPlaylistProvider() == null ? (new List<string>()) : GetPlaylistProvider()();
            if (files.Count == 0)
            {
                e.Cancel = true;
                OpenMedia(null);
                return;
            }
            dropDownMenu.Items.Clear();

            foreach (string file in files)
            {
                var menuItem = new DropDownMenuItem { Header = file };
                menuItem.Click += MenuItem_Click;
                dropDownMenu.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// The item header holds the full path that is opened.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is DropDownMenuItem menuItem)
                OpenMedia((string)menuItem.Header);
        }

        /// <summary>
        /// Video looping is done in Timer_Tick, so this returns early for video. For audio, an
        /// active toggle hands the section to the player's repeat, and any other state clears the
        /// player's section and turns repeat off.
        /// </summary>
        private void RepeatToggle_Changed(object sender, RoutedEventArgs e)
        {
            if (isVideo)
            {
                return;
            }
            if (IsRepeatActive())
            {
                player.SelectionBegin = TimeSpan.FromMilliseconds(selectionStart);
                player.SelectionEnd = TimeSpan.FromMilliseconds(selectionEnd);
                player.Repeat = true;
                return;
            }
            player.SelectionBegin = player.SelectionEnd = TimeSpan.Zero;
            player.Repeat = false;
        }

        /// <summary>
        /// Collects the rules of the enclosing window, if it provides any, leaving out this
        /// control.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IMatchRuleProvider binRoot = VisualTreeUtils.FindAncestorAs<Window, IMatchRuleProvider>(this);
            if (binRoot != null)
            {
                otherEntries = binRoot.GetRules().Where(new Func<IPlaylistEntry, bool>(IsOtherEntry)).ToList();
            }
        }

        /// <summary>
        /// Compares by reference, so only this exact instance is excluded.
        /// </summary>
        private bool IsOtherEntry(IPlaylistEntry entry)
        {
            return entry != this;
        }
    }
}
