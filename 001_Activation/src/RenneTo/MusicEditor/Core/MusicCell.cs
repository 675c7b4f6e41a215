/*
 * Models one cell of a music sheet grid: its content strings, formatting, and tab, multiline and
 * beat-marker options, serializable to JSON and protobuf. The cell type governs which options may
 * be on. Changing CellType runs HandleCellTypeChanged, which clears the options the new type does
 * not allow, and the TabToSameCellType accessors mask against the type on every read and write.
 * Because of that coupling, both copy paths assign CellType before the other fields. Equality and
 * hashing cover the same fourteen stored values, while UpdateVisualFromCell copies only display
 * fields between cells of the same type.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProtoBuf;
using ColorSurrogate = ByteColor;

namespace RenneTo.MusicEditor.Core {
  /// <summary>
  /// protobuf-net serializes only members tagged with ProtoMember, so FontColor travels through the
  /// private _protoColor property (tag 9) instead of directly.
  /// </summary>
  [ProtoContract(UseProtoMembersOnly = true)]
  [DataContract(Namespace = "http://www.renneto.example/")]
  public sealed class MusicCell : ICloneable {
    [JsonProperty("Alignment")]
    [JsonConverter(typeof(StringEnumConverter))]
    [ProtoMember(1)]
    public HorizontalAlignment Alignment { get; set; }

    [JsonProperty("AllowAutoTab")]
    [ProtoMember(2)]
    public bool AllowAutoTab { get; set; }

    [JsonProperty("AllowMultiline")]
    [ProtoMember(3)]
    public bool AllowMultiline { get; set; }

    [JsonProperty("BeatMarker")]
    [ProtoMember(4)]
    public string BeatMarker {
      get => _beatMarker;
      // Null is stored as an empty string, and the other string properties follow the same rule,
      // so their getters never return null.
      set => _beatMarker = value ?? string.Empty;
    }

    [JsonProperty("Bold")]
    [ProtoMember(5)]
    public bool Bold { get; set; }

    [JsonProperty("CellType")]
    [JsonConverter(typeof(StringEnumConverter))]
    [ProtoMember(6)]
    public MusicCellType CellType {
      get => _cellType;
      // The handler runs only when the type actually changes, so assigning the current type leaves
      // every option untouched.
      set {
        if (_cellType != value) {
          _cellType = value;
          HandleCellTypeChanged();
        }
      }
    }

    [JsonProperty("CommandText")]
    [ProtoMember(7)]
    public string CommandText {
      get => _commandText;
      set => _commandText = value ?? string.Empty;
    }

    [JsonProperty("Comment")]
    [ProtoMember(8)]
    public string Comment {
      get => _comment;
      set => _comment = value ?? string.Empty;
    }

    [JsonProperty("FontColor")]
    public Color FontColor {
      get => _fontColor;
      set => _fontColor = value;
    }

    /// <summary>
    /// Builds a ColorSurrogate from FontColor on each read and converts back on each write, so
    /// protobuf never stores a Color itself.
    /// </summary>
    [ProtoMember(9)] ColorSurrogate _protoColor {
      get => new ColorSurrogate(FontColor);
      set => FontColor = value.ToColor();
    }

    [JsonProperty("SampleText")]
    [ProtoMember(10)]
    public string SampleText {
      get => _sampleText;
      set => _sampleText = value ?? string.Empty;
    }

    [JsonProperty("TabToSameCellType")]
    [ProtoMember(11, IsRequired = true)]
    public bool TabToSameCellType {
      // Both accessors AND with IsTabToSameCellTypeValid, so a cell that is neither Text nor Note
      // always reads false, and a true written while invalid is stored as false and stays false
      // after switching back.
      get => _tabToSameCellType && IsTabToSameCellTypeValid;
      set => _tabToSameCellType = value && IsTabToSameCellTypeValid;
    }

    [JsonProperty("Text")]
    [ProtoMember(12)]
    public string Text {
      get => _text;
      set => _text = value ?? string.Empty;
    }

    [JsonProperty("Underline")]
    [ProtoMember(13)]
    public bool Underline { get; set; }

    [JsonProperty("DoubleUnderline")]
    [ProtoMember(14)]
    public bool DoubleUnderline { get; set; }

    /// <summary>
    /// These flags depend only on the current type and decide which options HandleCellTypeChanged
    /// keeps.
    /// </summary>
    public bool IsAutoTabValid => _cellType == MusicCellType.Note;

    public bool IsBeatMarkerValid => _cellType == MusicCellType.Note ||
                                     _cellType == MusicCellType.Text;

    public bool IsMultilineValid => _cellType == MusicCellType.Text;

    public bool IsTabToSameCellTypeValid => _cellType == MusicCellType.Text ||
                                            _cellType == MusicCellType.Note;

    public static readonly Color DefaultFontColor = Colors.Black;

    static readonly int EmptyHashCode = string.Empty.GetHashCode();

    [JsonConstructor]
    public MusicCell() {}

    /// <summary>
    /// Copies structural settings but not formatting, and copies Text only when the type is Label;
    /// CellType goes first so its change handler runs before the flags are copied and
    /// TabToSameCellType is masked against the new type.
    /// </summary>
    public MusicCell(MusicCell cell) {
      CellType = cell.CellType;
      Alignment = cell.Alignment;
      SampleText = cell.SampleText;
      AllowMultiline = cell.AllowMultiline;
      AllowAutoTab = cell.AllowAutoTab;
      TabToSameCellType = cell.TabToSameCellType;
      BeatMarker = cell.BeatMarker;
      CommandText = cell.CommandText;
      Comment = cell.Comment;
      if (CellType == MusicCellType.Label) {
        Text = cell.Text;
      }
    }

    /// <summary>
    /// Copies alignment, text, bold, underline styles and color, leaving options, markers, command
    /// text and comment as they were; a cell of another type throws ArgumentException before
    /// anything is copied.
    /// </summary>
    public void UpdateVisualFromCell(MusicCell cell) {
      if (cell.CellType != CellType) {
        throw new ArgumentException("Cannot update cell of different type", nameof(cell));
      }
      Alignment = cell.Alignment;
      Text = cell.Text;
      Bold = cell.Bold;
      Underline = cell.Underline;
      DoubleUnderline = cell.DoubleUnderline;
      FontColor = cell.FontColor;
    }

    /// <summary>
    /// Example: switching Note to Blank clears AllowAutoTab, AllowMultiline, TabToSameCellType and
    /// BeatMarker, then empties Text and SampleText; switching Note to Text keeps TabToSameCellType
    /// and BeatMarker but clears AllowAutoTab.
    /// </summary>
    void HandleCellTypeChanged() {
      TabToSameCellType &= IsTabToSameCellTypeValid;
      AllowAutoTab &= IsAutoTabValid;
      AllowMultiline &= IsMultilineValid;

      if (!IsBeatMarkerValid) {
        BeatMarker = string.Empty;
      }

      if (_cellType == MusicCellType.Blank) {
        Text = string.Empty;
        SampleText = string.Empty;
      }
    }

    MusicCellType _cellType;
    string _beatMarker = string.Empty;
    string _commandText = string.Empty;
    string _comment = string.Empty;
    Color _fontColor = Colors.Black;
    string _sampleText = string.Empty;
    bool _tabToSameCellType = true;
    string _text = string.Empty;

    public static bool operator !=(MusicCell a, MusicCell b) => !(a == b);

    /// <summary>
    /// Checks reference identity first, treats a single null side as unequal, then compares every
    /// stored value, with TabToSameCellType read through its masked getter.
    /// </summary>
    public static bool operator ==(MusicCell a, MusicCell b) {
      if (ReferenceEquals(a, b)) {
        return true;
      }

      if (a is null || b is null) {
        return false;
      }
      return
        a.Alignment == b.Alignment &&
        a.CellType == b.CellType &&
        a.Text == b.Text &&
        a.SampleText == b.SampleText &&
        a.AllowMultiline == b.AllowMultiline &&
        a.AllowAutoTab == b.AllowAutoTab &&
        a.TabToSameCellType == b.TabToSameCellType &&
        a.BeatMarker == b.BeatMarker &&
        a.CommandText == b.CommandText &&
        a.Comment == b.Comment &&
        a.Bold == b.Bold &&
        a.Underline == b.Underline &&
        a.DoubleUnderline == b.DoubleUnderline &&
        a.FontColor == b.FontColor;
    }

    /// <summary>
    /// Unlike the copy constructor, this copies Text and all formatting whatever the type; passing
    /// copySampleText false assigns null, which the setter turns into an empty string.
    /// </summary>
    public MusicCell Clone(bool copySampleText = true) {
      MusicCell cell = new MusicCell();

      cell.CellType = CellType;
      cell.Alignment = Alignment;
      cell.Text = Text;
      cell.SampleText = copySampleText ? SampleText : null;
      cell.AllowMultiline = AllowMultiline;
      cell.AllowAutoTab = AllowAutoTab;
      cell.TabToSameCellType = TabToSameCellType;
      cell.BeatMarker = BeatMarker;
      cell.CommandText = CommandText;
      cell.Comment = Comment;
      cell.Bold = Bold;
      cell.Underline = Underline;
      cell.DoubleUnderline = DoubleUnderline;
      cell.FontColor = FontColor;
      return cell;
    }

    public override bool Equals(object obj) {
      return (obj is MusicCell) && (this == (MusicCell)obj);
    }

    /// <summary>
    /// Each boolean contributes a different constant for true and for false, so every flag affects
    /// the result; values equal under == always produce equal hashes.
    /// </summary>
    public override int GetHashCode() {
      return 101 ^
             Alignment.GetHashCode() ^
             (int)CellType ^
             (Text != null ? Text.GetHashCode() : EmptyHashCode) ^
             (SampleText != null ? SampleText.GetHashCode() : EmptyHashCode) ^
             (AllowMultiline ? 0x19727 : 0x23BF47D) ^
             (AllowAutoTab ? 0x3D5BB : 0x1A35DF9) ^
             (TabToSameCellType ? 0x2B : 0x18D) ^
             (Bold ? 0x07 : 0x0D) ^
             (Underline ? 0x17 : 0x1D) ^
             (DoubleUnderline ? 0x1F : 0x25) ^
             _beatMarker.GetHashCode() ^
             _commandText.GetHashCode() ^
             _comment.GetHashCode() ^
             FontColor.GetHashCode();
    }

    /// <summary>
    /// The ICloneable form always includes SampleText.
    /// </summary>
    object ICloneable.Clone() => Clone();
  }
}
