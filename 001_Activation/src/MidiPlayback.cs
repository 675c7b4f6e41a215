/*
 * Plays a music document's note cells through a MIDI output device and lets callers pause, resume
 * or cancel playback. A section picked by its name prefix holds two swara specifications. These
 * are parsed into SwaraMapping objects and merged, which fixes the variant each bare letter R, G,
 * M, D or N stands for. GetMusicSections walks the remaining sections' note cells and turns each
 * character into a semitone offset via GetSwara, SwaraMapping and GetMidiCode, building NoteEvent
 * objects whose durations come from the tempo and the beat markers. PlayNoteEvents trims that list
 * to a cell range and plays it on a thread-pool thread, gated by two static ManualResetEventSlim
 * objects that Pause and Resume toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnumsNET;
using RenneTo.MusicEditor.Core;
using NAudio.Midi;
using DetailedException = TrackedException;

public static partial class MidiPlayback
{
    /// <summary>
    /// Runs once before first use. DefaultInstrumentIndex is the position of one entry in
    /// GetInstrumentNames, or -1 if Array.IndexOf finds no match. The play-next gate starts set, so
    /// playback runs without a prior Resume call. The stop-early gate starts reset, so each note
    /// waits its full duration.
    /// </summary>
    static MidiPlayback()
    {
        DefaultInstrumentIndex = Array.IndexOf(GetInstrumentNames(), StringTable.Get(-2074894580));

        uiThreadNotOkToPlayKarvai = new ManualResetEventSlim();
        uiThreadOkToPlayNextKarvai = new ManualResetEventSlim(true);
    }

    public static readonly int DefaultInstrumentIndex;

    // To allow graceful stopping of karvai, or pausing on particular karvai
    static ManualResetEventSlim uiThreadNotOkToPlayKarvai;
    /// <summary>
    /// While this gate is reset, PlayNoteEvents blocks before starting the next event. When the
    /// other gate is set, the current note's timed wait returns at once and the note stops early.
    /// </summary>
    static ManualResetEventSlim uiThreadOkToPlayNextKarvai;

    /// <summary>
    /// Shared between the caller's thread and the playback thread. It is written only through
    /// SetVelocity with Interlocked.Exchange and is read for every note on and note off message.
    /// </summary>
    static int midiVelocity = 127;

    /// <summary>
    /// Splits one comma-separated table string into a new array on each call. The list order
    /// defines the index stored in DefaultInstrumentIndex.
    /// </summary>
    public static string[] GetInstrumentNames()
    {
        return StringTable.Get(-2074874033).Split(new[] { ',' });
    }

    /// <summary>
    /// Reads the two swara specifications from fixed cells of the marker section. When the name has
    /// a given suffix they come from row 1, columns 1 and 3. Otherwise row 1, column 0 must hold
    /// exactly two parts joined by '-': 'A-B' gives start A and end B, while 'A-B-C' or text
    /// without '-' throws. Each part is parsed by the SwaraMapping constructor, which throws on a
    /// non-playable character.
    /// </summary>
    static (SwaraMapping start, SwaraMapping end) GetRagamStartEnd(MusicSection arohanam)
    {
        if (arohanam.Name.EndsWith(StringTable.Get(-2074874091), StringComparison.Ordinal))
        {
            return (new SwaraMapping(arohanam.Section[1, 1].Text), new SwaraMapping(arohanam.Section[1, 3].Text));
        }

        string[] swaras = arohanam.Section[1, 0].Text.Split(new[] { '-' });

        if (swaras.Length != 2)
        {
            throw new DetailedException(
                StringTable.Get(-2074874098),
                StringTable.Get(-2074874151) + Environment.NewLine + StringTable.Get(-2074874169));
        }

        return (new SwaraMapping(swaras[0]), new SwaraMapping(swaras[1]));
    }

    /// <summary>
    /// Returns false for values outside the enum, for the Undefined, Comma and Period placeholders,
    /// and for the fifteen bare letters whose variant is not fixed, since those must be resolved
    /// through a SwaraMapping. Every other defined value, such as S, P or R2, counts as playable.
    /// </summary>
    internal static bool IsPlayableNote(CarnaticNotes note)
    {
        if (!Enums.IsDefined(note))
            return false;

        switch (note)
        {
            case CarnaticNotes.Undefined:
            case CarnaticNotes.Comma:
            case CarnaticNotes.Period:
            case CarnaticNotes.R:
            case CarnaticNotes.G:
            case CarnaticNotes.M:
            case CarnaticNotes.D:
            case CarnaticNotes.N:
            case CarnaticNotes.HighR:
            case CarnaticNotes.HighG:
            case CarnaticNotes.HighM:
            case CarnaticNotes.HighD:
            case CarnaticNotes.HighN:
            case CarnaticNotes.LowR:
            case CarnaticNotes.LowG:
            case CarnaticNotes.LowM:
            case CarnaticNotes.LowD:
            case CarnaticNotes.LowN:
                return false;
        }

        return true;
    }

    /// <summary>
    /// Finds the section holding the swara specifications by an ordinal name-prefix check.
    /// GetMusicSections uses the first match and leaves that section out of playback.
    /// </summary>
    static bool IsBeatLineMarker(MusicSection x) => x.Name.StartsWith(StringTable.Get(-2074874358), StringComparison.Ordinal);

    public static bool HasMidiDevices()
    {
        return MidiOut.NumberOfDevices > 0;
    }

    /// <summary>
    /// Device ids are list positions 0 to count minus 1, the same ids PlayNoteEvents passes to the
    /// MidiOut constructor.
    /// </summary>
    public static IReadOnlyList<string> GetMidiDeviceNames()
    {
        int numDevices = MidiOut.NumberOfDevices;

        List<string> devices = new List<string>(numDevices);

        for (int deviceId = 0; deviceId < numDevices; deviceId++)
        {
            devices.Add(MidiOut.DeviceInfo(deviceId).ProductName);
        }

        return devices;
    }

    public static int GetVelocity()
        => midiVelocity;

    /// <summary>
    /// Accepts only 1 to 127, the top of the MIDI velocity range. Interlocked.Exchange publishes
    /// the value to a playback thread that is already running, which uses it from its next note on
    /// or off message.
    /// </summary>
    public static void SetVelocity(int velocity)
    {
        if (velocity < 1 || velocity > 127)
            throw new ArgumentOutOfRangeException(StringTable.Get(-2074874313), StringTable.Get(-2074873381));

        Interlocked.Exchange(ref midiVelocity, velocity);
    }

    /// <summary>
    /// Plays every section of the document. beatScope supplies the base pitch from GetPosition, the
    /// tempo in beats per minute from GetVelocity and the patch from GetInstrument. bhagamFrom and
    /// eventId are cell indices bounding the range, and performedMvalis receives each event's cell
    /// indices as that event starts.
    /// </summary>
    public static async Task PlayDocumentAsync(
        MusicDocument document,
        MidiNote beatScope,
        int bhagamFrom,
        int eventId,
        Action<IReadOnlyList<int>> performedMvalis,
        CancellationToken cancellationToken,
        int deviceId)
    {
        await PlayMusicSectionAsync(
            () => GetMusicSections(document, beatScope.GetPosition(), beatScope.GetVelocity()),
            beatScope.GetInstrument(),
            deviceId,
            cancellationToken,
            bhagamFrom,
            eventId,
            performedMvalis);
    }

    /// <summary>
    /// Works like PlayDocumentAsync but over a caller-supplied list of sections. That list must
    /// still contain the marker section, or generation throws.
    /// </summary>
    public static async Task PlaySectionsAsync(
        List<MusicSection> visibleSections,
        MidiNote beatScope,
        int bhagamFrom,
        int eventId,
        Action<IReadOnlyList<int>> performedMvalis,
        CancellationToken cancellationToken,
        int deviceId)
    {
        await PlayMusicSectionAsync(
            () => GetMusicSections(visibleSections, beatScope.GetPosition(), beatScope.GetVelocity()),
            beatScope.GetInstrument(),
            deviceId,
            cancellationToken,
            bhagamFrom,
            eventId,
            performedMvalis);
    }

    /// <summary>
    /// Event generation and playback both run inside the delegate on a thread-pool thread, so
    /// parsing errors surface from the awaited task and not at the call. Task.Run skips the
    /// delegate entirely if the token is already cancelled.
    /// </summary>
    static async Task PlayMusicSectionAsync(
        Func<List<NoteEvent>> generateMvalis,
        MidiInstrument musicPlayer,
        int deviceId,
        CancellationToken cancellationToken,
        int bhagamFrom,
        int eventId,
        Action<IReadOnlyList<int>> performedMvalis)
    {
        await Task.Run(
            () => {
                // Pool threads are reused, so the previous priority is saved here and restored in
                // finally, even when playback throws or is cancelled.
                ThreadPriority originalPriority = Thread.CurrentThread.Priority;

                try
                {
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;

                    List<NoteEvent> mvalis = generateMvalis();
                    PlayNoteEvents(mvalis, musicPlayer, deviceId, cancellationToken, bhagamFrom, eventId, performedMvalis);
                }
                finally
                {
                    Thread.CurrentThread.Priority = originalPriority;
                }
            },
            cancellationToken);
    }

    /// <summary>
    /// Clears the stop-early gate before opening the play-next gate, so the first note after
    /// resuming is not cut short.
    /// </summary>
    public static void Resume()
    {
        uiThreadNotOkToPlayKarvai.Reset();
        uiThreadOkToPlayNextKarvai.Set();
    }

    /// <summary>
    /// Closes the play-next gate first, then sets the stop-early gate. The note now sounding ends
    /// at once, and the loop blocks before the next event until Resume is called.
    /// </summary>
    public static void Pause()
    {
        uiThreadOkToPlayNextKarvai.Reset();
        uiThreadNotOkToPlayKarvai.Set();
    }

    /// <summary>
    /// Converts the incoming cell indices into event positions before playing. With bhagamFrom 0
    /// the whole list plays and eventId is ignored. Otherwise playback starts at the first event
    /// covering any cell at or after bhagamFrom. It ends at the last event containing cell eventId,
    /// or at the list end when eventId is -1 or not found.
    /// </summary>
    internal static void PlayNoteEvents(List<NoteEvent> originalMvalis,
                                        MidiInstrument musicPlayer,
                                        int deviceId,
                                        CancellationToken cancellationToken,
                                        int bhagamFrom,
                                        int eventId,
                                        Action<IReadOnlyList<int>> performedMvalis)
    {
        // Set only when the end cell is found. Otherwise eventId is replaced below by the last
        // event position.
        bool foundEndMvali = false;

        int currentMvali;

        if (bhagamFrom != 0)
        {
            // Find first mvali of the start cell, or of the next cell that has one; past the last
            // event nothing plays
            for (currentMvali = 0; currentMvali < originalMvalis.Count; currentMvali++)
            {
                // Example: for events covering cells [3], [3], [4,5], [6] and bhagamFrom 4, the
                // loop stops at position 2. If no event qualifies, the loop ends at Count and the
                // play loop below runs zero times.
                if (originalMvalis[currentMvali].GetCellIndices().Any(index => index >= bhagamFrom))
                {
                    break;
                }
            }
            // From here on, bhagamFrom holds an event position, not a cell index.
            bhagamFrom = currentMvali;

            // Find end karvai, searching from the end
            if (eventId != -1)
            {
                // The search never goes below the start position, so an end cell lying before the
                // start counts as not found. Continuing the example, eventId 5 matches position 2
                // and only that one event plays.
                for (currentMvali = originalMvalis.Count - 1; currentMvali >= bhagamFrom && currentMvali >= 0; currentMvali--)
                {
                    if (originalMvalis[currentMvali].GetCellIndices().Contains(eventId))
                    {
                        eventId = currentMvali;
                        foundEndMvali = true;
                        break;
                    }
                }
            }
        }

        if (!foundEndMvali)
        {
            // This path is also taken when bhagamFrom is 0. For an empty list it gives -1, so
            // nothing plays.
            eventId = originalMvalis.Count - 1;
        }

        // The device is opened for each playback and disposed when the loop ends or throws.
        using (MidiOut midiOut = new MidiOut(deviceId))
        {
            // Selects the instrument on channel 1, the same channel PlayMvaliSynchronously uses
            // for every note.
            midiOut.Send(MidiMessage.ChangePatch((int)musicPlayer, 1).RawData);

            for (currentMvali = bhagamFrom; currentMvali <= eventId; currentMvali++)
            {
                // Blocks while paused, and throws OperationCanceledException if the token is
                // cancelled during the wait.
                uiThreadOkToPlayNextKarvai.Wait(cancellationToken);

                // Called on the playback thread before the event sounds, so a UI handler must
                // marshal the call to its own thread.
                performedMvalis?.Invoke(originalMvalis[currentMvali].GetCellIndices());

                PlayMvaliSynchronously(midiOut, originalMvalis[currentMvali].GetPitch(), TimeSpan.FromMilliseconds(originalMvalis[currentMvali].GetDuration()), 1, cancellationToken);
            }
        }
    }

    static List<NoteEvent> GetMusicSections(MusicDocument document, int basePitch, double bpm)
    {
        return GetMusicSections(document.Sections, basePitch, bpm);
    }

    /// <summary>
    /// Builds the event list in cell order. Cell indices are counted across sections: the marker
    /// section's note cells are counted first but never played, then each played note cell takes
    /// the next number. Comma and Period characters add no new event but lengthen the previous one,
    /// so a held note can span several characters or cells.
    /// </summary>
    static List<NoteEvent> GetMusicSections(List<MusicSection> sections, int basePitch, double bpm)
    {
        SwaraMapping softCodedSwarasStartAndEnd;

        List<NoteEvent> mvalis = new List<NoteEvent>();

        int cellIndex = 0;

        var arohanam = sections.FirstOrDefault(IsBeatLineMarker);

        if (arohanam == null)
        {
            throw new DetailedException(
                StringTable.Get(-2074873364),
                StringTable.Get(-2074873465) + Environment.NewLine + StringTable.Get(-2074873505));
        }
        else
        {
            var (start, end) = GetRagamStartEnd(arohanam);

            // start becomes the combined mapping. Merge copies the variants that end fixes and
            // start leaves unset, and throws when both fix the same letter differently.
            softCodedSwarasStartAndEnd = start;

            softCodedSwarasStartAndEnd.Merge(end);
        }

        // Example: a marker section with 4 note cells makes 5 the index of the first played cell,
        // because the index is incremented before use.
        cellIndex += ArgumentGuard.Elements<MusicCell>(arohanam.Section).Count(x => x.CellType == MusicCellType.Note);

        foreach (var section in sections.Where(x => x != arohanam))
        {
            var cells = ArgumentGuard.Elements<MusicCell>(section.Section).Where(x => x.CellType == MusicCellType.Note).ToArray();

            // Holds the time per cell in milliseconds. It is reset for each section and replaced
            // at each beat marker.
            double beatsPerMinuteRatio = 1.0;

            double mvaliDuration;

            // With bpm 60, a beat lasts 60000 / 60 = 1000 ms.
            double beatDuration = 60000.0 / bpm;

            double beatsInMvali = 1.0;

            for (int i = 0; i < cells.Length; i++)
            {
                cellIndex++;

                var cell = cells[i];

                // A beat marker starts a beat that spans this cell and the unmarked cells after
                // it, so the beat time is shared among them. Example: markers on cells 0 and 3
                // give 3 cells, each 1000 / 3 ≈ 333.3 ms at 60 bpm.
                if (!string.IsNullOrWhiteSpace(cells[i].BeatMarker))
                {
                    beatsInMvali = GetMvaliBeatCountFromBeatMarker(cells, i);
                    
                    beatsPerMinuteRatio = beatDuration / beatsInMvali;
                }

                string text = GetCellTextWithoutMarkers(cell);

                // Splits the cell's time evenly among its characters: 'SRG' in a 333.3 ms cell
                // gives three notes of about 111.1 ms. Empty text yields no events, since the loop
                // below then has nothing to iterate.
                mvaliDuration = beatsPerMinuteRatio / text.Length;

                foreach (var swara in text.Select(x => GetSwaraInCustomScale(x, softCodedSwarasStartAndEnd, null)))
                {
                    // Handles a held character. With no previous event it starts a silent event
                    // with pitch -1, which PlayMvaliSynchronously plays as a pause. Otherwise the
                    // previous event grows by this duration and gains this cell index.
                    if (swara == int.MaxValue)
                    {
                        if (mvalis.Count == 0)
                        {
                            mvalis.Add(new NoteEvent(-1, mvaliDuration, cellIndex));
                        }
                        else
                        {
                            mvalis[mvalis.Count - 1].Extend(mvaliDuration, cellIndex);
                        }
                    }
                    else
                    {
                        // Offsets from GetMidiCode are relative to basePitch, so basePitch 60 with
                        // G2 (offset 3) gives MIDI note 63.
                        int swaraInBalagam = basePitch + swara;
                        mvalis.Add(new NoteEvent(swaraInBalagam, mvaliDuration, cellIndex));
                    }
                }
            }
        }

        return mvalis;
    }

    /// <summary>
    /// Maps one character to a pitch offset, or to int.MaxValue for Comma and Period. Bare letters
    /// are resolved first through from, and through to only when from yields the default value; the
    /// caller in GetMusicSections passes null for to. Throws when the character is not a defined
    /// note, when GetNote has no entry for it, or when the resolved note has no MIDI code.
    /// </summary>
    static int GetSwaraInCustomScale(char x, SwaraMapping from, SwaraMapping to)
    {
        CarnaticNotes swara = GetSwara(x);

        if (swara == CarnaticNotes.Comma || swara == CarnaticNotes.Period)
            return int.MaxValue;
        
        if (!IsPlayableNote(swara))
        {
            // Lookup soft-coded swara
            CarnaticNotes n = from.GetNote(swara);

            if (n == default)
            {
                if (to != null)
                {
                    n = to.GetNote(swara);
                }
            }

            swara = n;
        }

        int midiCode = GetMidiCode(swara);

        if (midiCode == int.MinValue)
        {
            DetailedException ex = new DetailedException(StringTable.Get(-2074873612), string.Format(StringTable.Get(-2074873713), x) + StringTable.Get(-2074873792));
            ex.AddData(StringTable.Get(-2074874028), x, false);
            throw ex;
        }

        return midiCode;
    }

    /// <summary>
    /// Strips two marker strings from the cell text. Every character left is then treated as one
    /// swara, comma or period.
    /// </summary>
    static string GetCellTextWithoutMarkers(MusicCell cell)
    {
        (string, string)[] tagsToEliminate = new [] {(StringTable.Get(-2074897833), string.Empty), (StringTable.Get(-2074899184), string.Empty) };
        string swarams = ConversionExtensions.ReplaceAll(cell.Text, tagsToEliminate);
        return swarams;
    }

    /// <summary>
    /// Counts the cell at i plus the unmarked cells after it, up to the next marked cell or the end
    /// of the array. Example: with 8 cells and the last marker on cell 6, the result is 2.
    /// </summary>
    static double GetMvaliBeatCountFromBeatMarker(MusicCell[] cells, int i)
    {
        double beats = 1.0;
        i++; // Go to next cell and see if it is a beat marker ?

        while (i < cells.Length)
        {
            if (!string.IsNullOrWhiteSpace(cells[i].BeatMarker))
            {
                break;
            }

            i++;
            beats += 1;
        }

        return beats;
    }

    /// <exception cref="DetailedException"/>
    static CarnaticNotes GetSwara(char c)
    {
        // Enum values are character codes, so the character is cast directly. EnumsNET's IsValid
        // rejects characters with no matching value, and the exception records the rejected
        // character.
        if (!Enums.IsValid((CarnaticNotes)c))
        {
            DetailedException ex = new DetailedException(StringTable.Get(-2074873842), string.Format(StringTable.Get(-2074872871), c));
            ex.AddData(StringTable.Get(-2074874028), c, false);
            throw ex;
        }

        return (CarnaticNotes)c;
    }

    /// <summary>
    /// Returns a semitone offset from S. The low octave covers -12 to -1, the middle 0 to 11 and
    /// the high 12 to 23, and paired names such as R2 and G1 share a value. Bare letters and any
    /// value not listed return int.MinValue, which GetSwaraInCustomScale treats as an error.
    /// </summary>
    static int GetMidiCode(CarnaticNotes s)
    {
        switch (s)
        {
            case CarnaticNotes.P: return 7;
            case CarnaticNotes.S: return 0;
            case CarnaticNotes.LowS: return -12;
            case CarnaticNotes.LowR1: return -11;
            case CarnaticNotes.LowR2: 
            case CarnaticNotes.LowG1: return -10;
            case CarnaticNotes.LowR3: 
            case CarnaticNotes.LowG2: return -9;
            case CarnaticNotes.LowG3: return -8;
            case CarnaticNotes.LowM1: return -7;
            case CarnaticNotes.LowM2: return -6;
            case CarnaticNotes.LowP: return -5;
            case CarnaticNotes.LowD1: return -4;
            case CarnaticNotes.LowD2: 
            case CarnaticNotes.LowN1: return -3;
            case CarnaticNotes.LowD3:
            case CarnaticNotes.LowN2: return -2;
            case CarnaticNotes.LowN3: return -1;
            case CarnaticNotes.R1: return 1;
            case CarnaticNotes.R2:
            case CarnaticNotes.G1: return 2;
            case CarnaticNotes.R3:
            case CarnaticNotes.G2: return 3;
            case CarnaticNotes.G3: return 4;
            case CarnaticNotes.M1: return 5;
            case CarnaticNotes.M2: return 6;
            case CarnaticNotes.D1: return 8;
            case CarnaticNotes.D2:
            case CarnaticNotes.N1: return 9;
            case CarnaticNotes.D3:
            case CarnaticNotes.N2: return 10;
            case CarnaticNotes.N3: return 11;
            case CarnaticNotes.HighS: return 12;
            case CarnaticNotes.HighR1: return 13;
            case CarnaticNotes.HighR2:
            case CarnaticNotes.HighG1: return 14;
            case CarnaticNotes.HighR3:
            case CarnaticNotes.HighG2: return 15;
            case CarnaticNotes.HighG3: return 16;
            case CarnaticNotes.HighM1: return 17;
            case CarnaticNotes.HighM2: return 18;
            case CarnaticNotes.HighP: return 19;
            case CarnaticNotes.HighD1: return 20;
            case CarnaticNotes.HighD2:
            case CarnaticNotes.HighN1: return 21;
            case CarnaticNotes.HighD3:
            case CarnaticNotes.HighN2: return 22;
            case CarnaticNotes.HighN3: return 23;
            case CarnaticNotes.HighR:
            case CarnaticNotes.HighG:
            case CarnaticNotes.HighM:
            case CarnaticNotes.HighD:
            case CarnaticNotes.HighN:
            case CarnaticNotes.LowR:
            case CarnaticNotes.LowG:
            case CarnaticNotes.LowM:
            case CarnaticNotes.LowD:
            case CarnaticNotes.LowN: return int.MinValue;
        }

        return int.MinValue;
    }

    /// <summary>
    /// Sounds one event and blocks for its duration. Pitch -1 sends no messages and only waits,
    /// which makes a rest. The wait on the stop-early gate returns early when Pause sets it. The
    /// finally block sends note off even on cancellation or error, so no note is left sounding.
    /// </summary>
    static void PlayMvaliSynchronously(MidiOut output, int note, TimeSpan mvaliInMillis, int channel, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        if (note != -1)
        {
            output.Send(MidiMessage.StartNote(note, GetVelocity(), channel).RawData);
        }

        try
        {
            uiThreadNotOkToPlayKarvai.Wait(mvaliInMillis, cancellationToken);
        }
        catch (AggregateException e)
        {
            // Turns a wrapped task cancellation into OperationCanceledException when this token
            // was cancelled. Every other case rethrows the caught exception.
            foreach (Exception innerException in e.InnerExceptions)
            {
                if (innerException is TaskCanceledException)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }

            throw;
        }
        finally
        {
            if (note != -1)
            {
                output.Send(MidiMessage.StopNote(note, GetVelocity(), channel).RawData);
            }
        }
    }

    /// <summary>
    /// Describes one sounding or silent span: a pitch, a duration in milliseconds, and the cell
    /// indices it covers, each listed once in the order first seen. Rest events built in
    /// GetMusicSections use pitch -1.
    /// </summary>
    internal sealed class NoteEvent
    {
        int pitch;
        double durationLength;
        List<int> mvalis = new List<int>();

        public NoteEvent(int mvali, double originalMvaliDurationInMillis, int bhagam)
        {
            this.SetPitch(mvali);
            this.SetDuration(originalMvaliDurationInMillis);
            this.mvalis.Add(bhagam);
        }

        public int GetPitch() => pitch;
        void SetPitch(int value) => pitch = value;

        /// <summary>In millisecond</summary>
        public double GetDuration() => durationLength;
        void SetDuration(double value) => durationLength = value;

        public IReadOnlyList<int> GetCellIndices() => mvalis;

        /// <summary>
        /// Example: 'S,,' in cell 5 yields one event lasting three character durations with cells
        /// [5]. A further comma in cell 6 lengthens it again and makes the cells [5, 6].
        /// </summary>
        public void Extend(double textLength, int bhagam)
        {
            SetDuration(GetDuration() + textLength);

            if (!mvalis.Contains(bhagam))
                mvalis.Add(bhagam);
        }
    }

    internal sealed partial class NoteTriple : IEquatable<NoteTriple>
    {
        /// <summary>
        /// Hold the low, middle and high octave forms of one chosen variant, in that order, as
        /// GetNrgForAnyCase sets them.
        /// </summary>
        CarnaticNotes first;
        CarnaticNotes second;
        CarnaticNotes third;

        /// <summary>
        /// No variant named yet: all three are Undefined.
        /// </summary>
        public NoteTriple()
        {
        }

        public NoteTriple(CarnaticNotes sa, CarnaticNotes ri, CarnaticNotes ga)
        {
            SetFirst(sa);
            SetSecond(ri);
            SetThird(ga);
        }

        public CarnaticNotes GetFirst() => first;
        public void SetFirst(CarnaticNotes value) => first = value;
        public CarnaticNotes GetSecond() => second;
        public void SetSecond(CarnaticNotes value) => second = value;
        public CarnaticNotes GetThird() => third;
        public void SetThird(CarnaticNotes value) => third = value;

        public void SetAll(CarnaticNotes sa, CarnaticNotes ri, CarnaticNotes ga)
        {
            SetFirst(sa);
            SetSecond(ri);
            SetThird(ga);
        }

        /// <summary>
        /// A zero middle value means no variant is set yet. Merge relies on this to decide whether
        /// to copy or compare.
        /// </summary>
        public bool HasSecond() => (int)GetSecond() != 0;

        /// <summary>
        /// Picks the form matching the octave of other by the prefix of its enum name. One prefix
        /// gives the first value, another gives the third, and anything else gives the middle one.
        /// </summary>
        public CarnaticNotes GetNoteFor(CarnaticNotes other)
        {
            string s = Enums.AsString(other);

            if (s.StartsWith(StringTable.Get(-2074875275)))
            {
                return GetFirst();
            }
            else if (s.StartsWith(StringTable.Get(-2074875283)))
            {
                return GetThird();
            }

            return GetSecond();
        }

        public bool Equals(NoteTriple other)
        {
            if (this.GetFirst() != other.GetFirst()) return false;
            if (this.GetSecond() != other.GetSecond()) return false;
            return this.GetThird() == other.GetThird();
        }

        /// <summary>
        /// Equal triples XOR to the same value, so this stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)this.GetFirst() ^ (int)this.GetSecond() ^ (int)this.GetThird();
        }

        public override bool Equals(object other)
        {
            NoteTriple nsrg = other as NoteTriple;
            if (nsrg != null)
            {
                return nsrg.Equals(this);
            }

            return false;
        }
    }

    /// <summary>
    /// Fixes which variant each bare letter stands for, with one NoteTriple per letter group.
    /// </summary>
    internal sealed class SwaraMapping
    {
        NoteTriple paUpRg = new NoteTriple();
        NoteTriple dhaUpRg = new NoteTriple();
        NoteTriple basVarUpRg = new NoteTriple();
        NoteTriple karvaiUpRg = new NoteTriple();
        NoteTriple digUpRg = new NoteTriple();
        readonly Dictionary<CarnaticNotes, NoteTriple> lookUpTable = new Dictionary<CarnaticNotes, NoteTriple>();

        public SwaraMapping()
        {
            // The Low, middle and High keys of a letter share one NoteTriple instance, so SetAll
            // on a field updates all three lookups. Assigning a new instance to a field would
            // leave the table pointing at the old one.
            lookUpTable[CarnaticNotes.LowR] = lookUpTable[CarnaticNotes.R] = lookUpTable[CarnaticNotes.HighR] = paUpRg;
            lookUpTable[CarnaticNotes.LowG] = lookUpTable[CarnaticNotes.G] = lookUpTable[CarnaticNotes.HighG] = dhaUpRg;
            lookUpTable[CarnaticNotes.LowM] = lookUpTable[CarnaticNotes.M] = lookUpTable[CarnaticNotes.HighM] = basVarUpRg;
            lookUpTable[CarnaticNotes.LowD] = lookUpTable[CarnaticNotes.D] = lookUpTable[CarnaticNotes.HighD] = karvaiUpRg;
            lookUpTable[CarnaticNotes.LowN] = lookUpTable[CarnaticNotes.N] = lookUpTable[CarnaticNotes.HighN] = digUpRg;
        }

        /// <exception cref="DetailedException"/>
        public SwaraMapping(string s) : this()
        {
            // Strips two marker strings, then parses every remaining character. Only the success
            // flag is checked here.
            var isPopulated = GetNrgForAnyCase(ConversionExtensions.ReplaceAll(s, new[] { (StringTable.Get(-2074897833), string.Empty), (StringTable.Get(-2074875291), string.Empty) }));
            if (!isPopulated.Item1)
            {
                var exception = new DetailedException(StringTable.Get(-2074875363), StringTable.Get(-2074875352));
                exception.AddData(StringTable.Get(-2074874486), s, false);
                throw exception;
            }
        }

        /// <summary>
        /// Combines the five groups one at a time. A group unset in otherSa is kept as is, and a
        /// group set only in otherSa is copied. A group set in both must be equal, or a
        /// DetailedException names the letter group: R2 in both passes, while R1 against R2 throws.
        /// Values are copied with SetAll so the shared table entries stay valid.
        /// </summary>
        public void Merge(SwaraMapping otherSa)
        {
            if (otherSa.paUpRg.HasSecond())
            {
                if (!this.paUpRg.HasSecond())
                {
                    paUpRg.SetAll(
                        otherSa.paUpRg.GetFirst(),
                        otherSa.paUpRg.GetSecond(),
                        otherSa.paUpRg.GetThird());
                }
                else
                {
                    if (!otherSa.paUpRg.Equals(paUpRg))
                    {
                        throw new DetailedException(
                            StringTable.Get(-2074874490),
                            string.Format(StringTable.Get(-2074874543), StringTable.Get(-2074894572)));
                    }
                }
            }

            if (otherSa.dhaUpRg.HasSecond())
            {
                if (!this.dhaUpRg.HasSecond())
                {
                    this.dhaUpRg.SetAll(
                        otherSa.dhaUpRg.GetFirst(),
                        otherSa.dhaUpRg.GetSecond(),
                        otherSa.dhaUpRg.GetThird());
                }
                else
                {
                    if (!otherSa.dhaUpRg.Equals(this.dhaUpRg))
                    {
                        throw new DetailedException(
                            StringTable.Get(-2074874739),
                            string.Format(StringTable.Get(-2074874543), StringTable.Get(-2074894580)));
                    }
                }
            }

            if (otherSa.basVarUpRg.HasSecond())
            {
                if (!this.basVarUpRg.HasSecond())
                {
                    this.basVarUpRg.SetAll(
                        otherSa.basVarUpRg.GetFirst(),
                        otherSa.basVarUpRg.GetSecond(),
                        otherSa.basVarUpRg.GetThird());
                }
                else
                {
                    if (!otherSa.basVarUpRg.Equals(this.basVarUpRg))
                    {
                        throw new DetailedException(
                            StringTable.Get(-2074874792),
                            string.Format(StringTable.Get(-2074874543), StringTable.Get(-2074894588)));
                    }
                }
            }

            if (otherSa.karvaiUpRg.HasSecond())
            {
                if (!this.karvaiUpRg.HasSecond())
                {
                    this.karvaiUpRg.SetAll(
                        otherSa.karvaiUpRg.GetFirst(),
                        otherSa.karvaiUpRg.GetSecond(),
                        otherSa.karvaiUpRg.GetThird());
                }
                else
                {
                    if (!otherSa.karvaiUpRg.Equals(this.karvaiUpRg))
                    {
                        throw new DetailedException(
                            StringTable.Get(-2074874765),
                            string.Format(StringTable.Get(-2074874543), StringTable.Get(-2074899508)));
                    }
                }
            }

            if (otherSa.digUpRg.HasSecond())
            {
                if (!this.digUpRg.HasSecond())
                {
                    this.digUpRg.SetAll(
                        otherSa.digUpRg.GetFirst(),
                        otherSa.digUpRg.GetSecond(),
                        otherSa.digUpRg.GetThird());
                    // This is the last group, so returning here skips nothing.
                    return;
                }
                else
                {
                    if (!otherSa.digUpRg.Equals(this.digUpRg))
                    {
                        throw new DetailedException(
                            StringTable.Get(-2074874866),
                            string.Format(StringTable.Get(-2074874543), StringTable.Get(-2074898558)));
                    }
                }
            }
        }

        (bool, CarnaticNotes) GetNrgForAnyCase(string ragam)
        {
            // Parses each character as a note. The first non-playable character, including one
            // with no enum value, ends parsing with false and that note, and groups set before it
            // stay set. Playable characters outside the five groups, such as S or P, change
            // nothing. When a group appears twice the later variant wins, and an empty string
            // succeeds with no group set.
            CarnaticNotes invalidSwara = default;
            foreach (var note in ragam.Select(x => (CarnaticNotes)x))
            {
                if (!IsPlayableNote(note))
                {
                    invalidSwara = note;
                    return (false, invalidSwara);
                }

                switch (note)
                {
                    case CarnaticNotes.LowR1:
                    case CarnaticNotes.R1:
                    case CarnaticNotes.HighR1:
                        // Any octave form selects the variant for all three octaves, so 'R1' and
                        // 'HighR1' set the same triple.
                        paUpRg.SetAll(CarnaticNotes.LowR1, CarnaticNotes.R1, CarnaticNotes.HighR1);
                        break;

                    case CarnaticNotes.LowR2:
                    case CarnaticNotes.R2:
                    case CarnaticNotes.HighR2:
                        paUpRg.SetAll(CarnaticNotes.LowR2, CarnaticNotes.R2, CarnaticNotes.HighR2);
                        break;

                    case CarnaticNotes.LowR3:
                    case CarnaticNotes.R3:
                    case CarnaticNotes.HighR3:
                        paUpRg.SetAll(CarnaticNotes.LowR3, CarnaticNotes.R3, CarnaticNotes.HighR3);
                        break;

                    case CarnaticNotes.LowG1:
                    case CarnaticNotes.G1:
                    case CarnaticNotes.HighG1:
                        dhaUpRg.SetAll(CarnaticNotes.LowG1, CarnaticNotes.G1, CarnaticNotes.HighG1);
                        break;

                    case CarnaticNotes.LowG2:
                    case CarnaticNotes.G2:
                    case CarnaticNotes.HighG2:
                        dhaUpRg.SetAll(CarnaticNotes.LowG2, CarnaticNotes.G2, CarnaticNotes.HighG2);
                        break;

                    case CarnaticNotes.LowG3:
                    case CarnaticNotes.G3:
                    case CarnaticNotes.HighG3:
                        dhaUpRg.SetAll(CarnaticNotes.LowG3, CarnaticNotes.G3, CarnaticNotes.HighG3);
                        break;

                    case CarnaticNotes.LowM1:
                    case CarnaticNotes.M1:
                    case CarnaticNotes.HighM1:
                        basVarUpRg.SetAll(CarnaticNotes.LowM1, CarnaticNotes.M1, CarnaticNotes.HighM1);
                        break;
                    case CarnaticNotes.LowM2:
                    case CarnaticNotes.M2:
                    case CarnaticNotes.HighM2:
                        basVarUpRg.SetAll(CarnaticNotes.LowM2, CarnaticNotes.M2, CarnaticNotes.HighM2);
                        break;

                    case CarnaticNotes.LowD1:
                    case CarnaticNotes.D1:
                    case CarnaticNotes.HighD1:
                        karvaiUpRg.SetAll(CarnaticNotes.LowD1, CarnaticNotes.D1, CarnaticNotes.HighD1);
                        break;

                    case CarnaticNotes.LowD2:
                    case CarnaticNotes.D2:
                    case CarnaticNotes.HighD2:
                        karvaiUpRg.SetAll(CarnaticNotes.LowD2, CarnaticNotes.D2, CarnaticNotes.HighD2);
                        break;

                    case CarnaticNotes.LowD3:
                    case CarnaticNotes.D3:
                    case CarnaticNotes.HighD3:
                        karvaiUpRg.SetAll(CarnaticNotes.LowD3, CarnaticNotes.D3, CarnaticNotes.HighD3);
                        break;

                    case CarnaticNotes.LowN1:
                    case CarnaticNotes.N1:
                    case CarnaticNotes.HighN1:
                        digUpRg.SetAll(CarnaticNotes.LowN1, CarnaticNotes.N1, CarnaticNotes.HighN1);
                        break;

                    case CarnaticNotes.LowN2:
                    case CarnaticNotes.N2:
                    case CarnaticNotes.HighN2:
                        digUpRg.SetAll(CarnaticNotes.LowN2, CarnaticNotes.N2, CarnaticNotes.HighN2);
                        break;

                    case CarnaticNotes.LowN3:
                    case CarnaticNotes.N3:
                    case CarnaticNotes.HighN3:
                        digUpRg.SetAll(CarnaticNotes.LowN3, CarnaticNotes.N3, CarnaticNotes.HighN3);
                        break;
                }
            }

            return (true, CarnaticNotes.Undefined);
        }

        /// <summary>
        /// Resolves a bare letter to its fixed variant in the same octave through the shared
        /// triple. Throws for any note that has no table entry, meaning anything other than the
        /// fifteen bare letter keys.
        /// </summary>
        public CarnaticNotes GetNote(CarnaticNotes other)
        {
            if (!lookUpTable.TryGetValue(other, out var ragam))
            {
                DetailedException ex = new DetailedException(StringTable.Get(-2074873895), string.Format(StringTable.Get(-2074873868), other));
                ex.AddData(StringTable.Get(-2074874028), other, false);
                throw ex;
            }

            return ragam.GetNoteFor(other);
        }
    }
}
