/*
 * Holds a music document (title, sections, print layout, tempo and font) for JSON and protobuf
 * serialization. protobuf-net builds instances without running a constructor, so field
 * initializers such as the default whole note time of 60 do not apply to protobuf-loaded
 * documents. WholeNoteTime is checked by IsValidWholeNoteTime on every assignment, including
 * during deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

namespace RenneTo.MusicEditor.Core {
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
  [DataContract(Namespace = "http://www.renneto.example/")]
  public sealed class MusicDocument {
    [JsonConstructor]
    MusicDocument() {}

    /// <summary>
    /// The sections list is kept as given, not copied, so later changes to the caller's list show
    /// in the document.
    /// </summary>
    public MusicDocument(string title, List<MusicSection> sections, string font) {
      Title = title;
      Sections = sections;
      DocumentFont = font;
      MusicDocumentVersion = 2;
    }

    [JsonProperty("Title")]
    [ProtoMember(1)]
    public string Title { get; set; }

    [JsonProperty("FontSize")]
    [ProtoMember(2)]
    public double FontSize { get; set; }

    [JsonProperty("Sections")]
    [ProtoMember(3)]
    public List<MusicSection> Sections { get; private set; }

    [JsonProperty("PrintLandscape")]
    [ProtoMember(4)]
    public bool PrintLandscape { get; set; }

    [JsonProperty("PageMargin")]
    [ProtoMember(5)]
    public double PageMargin { get; set; }

    [JsonProperty("WholeNoteTime")]
    [ProtoMember(6)]
    public int WholeNoteTime {
      get => _wholeNoteTime;
      // An invalid value throws and leaves the previous value in place.
      set {
        if (!IsValidWholeNoteTime(value))
          throw new ArgumentOutOfRangeException(nameof(WholeNoteTime), value, "Whole note time must be 40 to 60 in steps of 2, 84 to 108 in steps of 4, or one of 63, 66, 69, 72, 76, 80, 112, 116, 120, 126, 132, 138, 144, 152, 160, 168, 176, 184, 192, 200 and 208");
        _wholeNoteTime = value;
      }
    }

    const int DefaultWholeNoteTime = 60;
    const int CurrentMusicDocumentVersion = 2;
    int _wholeNoteTime = DefaultWholeNoteTime;

    /// <summary>
    /// Serializers read and write this field directly rather than through DocumentFont.
    /// </summary>
    [ProtoMember(7)]
    [JsonProperty("DocumentFont")]
    string _documentFont = string.Empty;

    /// <summary>
    /// Example: 50 passes and 51 fails the even test for 40–60, 88 passes and 86 fails the
    /// multiple-of-4 test for 84–108, and 62 fails every test.
    /// </summary>
    static bool IsValidWholeNoteTime(int noteTime) {
      if (noteTime >= 40 && noteTime <= 60)
        return noteTime % 2 == 0;
      if (noteTime >= 84 && noteTime <= 108)
        return noteTime % 4 == 0;
      switch (noteTime) {
        case 63:
        case 66:
        case 69:
        case 72:
        case 76:
        case 80:
        case 112:
        case 116:
        case 120:
        case 126:
        case 132:
        case 138:
        case 144:
        case 152:
        case 160:
        case 168:
        case 176:
        case 184:
        case 192:
        case 200:
        case 208:
          return true;
      }
      return false;
    }

    public string DocumentFont {
      get => _documentFont;
      set => _documentFont = value ?? string.Empty;
    }

    [ProtoMember(8)]
    [JsonProperty("BeatsPerMinute")]
    public double BeatsPerMinute { get; set; }

    /// <summary>
    /// Only the constructor and the serializers assign this, so a loaded document reports its saved
    /// version, or 0 if the data lacks one.
    /// </summary>
    [ProtoMember(9)]
    [JsonProperty("MusicDocumentVersion")]
    public int MusicDocumentVersion { get; private set; }
  }
}
