/*
 * Holds a rectangular grid of MusicCell objects with one width per column, a name and an
 * auto-repeat flag, and supports deep copies, value equality and serialization through Json.NET
 * and protobuf-net. Json.NET writes the grid through Section, while protobuf-net writes it through
 * the flattened ProtoArray container. Two lazy caches sit beside the data: a hash of the widths
 * and the set of cell types present. Each cache is rebuilt on demand and cleared by the methods
 * that replace widths or cells.
 */
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RenneTo.MusicEditor.Core
{
    /// <summary>
    ///     Representes a fixed size grid of <see cref="MusicCell" />.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [DataContract(Namespace = "http://www.musicnotation.example/")]
    public sealed class MusicSection : ICloneable
    {
        #region Constant

        /// <summary>
        /// Constructors and ReplaceSection keep this array's length equal to the grid's column
        /// count, and UpdateColumnWidths refuses a different length.
        /// </summary>
        private double[] _columnWidths;
        private MusicCell[,] _section;

        #endregion Constant

        #region Fields

        /// <summary>
        /// These initializers run for the public constructors and for Json.NET's private one;
        /// protobuf-net is set to skip constructors, so they do not run on its path.
        /// </summary>
        private string _name = string.Empty;
        private bool _autoRepeat = true;
        /// <summary>
        /// Null means the width hash is not computed yet or was cleared; _cellTypes uses null the
        /// same way, to force a rescan of the grid.
        /// </summary>
        private int? _columnWidthHashCode;
        private HashSet<MusicCellType> _cellTypes;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by Json.NET and by Clone; it leaves the grid and the widths unset.
        /// </summary>
        [JsonConstructor]
        MusicSection()
        {
        }

        /// <summary>
        ///     Creates a copy of the given MusicSection.
        /// </summary>
        /// <param name="section"></param>
        public MusicSection(MusicSection section)
        {
            ArgumentGuard.NotNull(section, StringTable.Get(-2074875141));

            Name = section.Name;
            // Widths and cells are copied rather than shared, each cell through MusicCell's copy
            // constructor, so the two sections hold no array or cell instance in common.
            ColumnWidths = section.ColumnWidths.ToArray();
            AutoRepeat = section.AutoRepeat;
            Section = new MusicCell[section.RowCount, section.ColumnCount];

            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    MusicCell oldCell = section.Section[i, j];
                    Section[i, j] = new MusicCell(oldCell);
                }
            }

            // The type cache is copied into a new set; the width hash starts null and is
            // recomputed on first use.
            if (section._cellTypes != null)
            {
                _cellTypes = new HashSet<MusicCellType>(section._cellTypes);
            }
        }

        /// <summary>
        ///     Creates a new section with the given size. The created section
        ///     contains blank, left aligned and <see cref="MusicCellType.Text" />
        ///     cells.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="rowCount"></param>
        /// <param name="columnWidths"></param>
        public MusicSection(string name, int rowCount, IEnumerable<double> columnWidths)
        {
            ArgumentGuard.NotNull(columnWidths, StringTable.Get(-2074875159));

            // The widths fix the column count: widths {100, 50, 80} with rowCount 2 give a 2 by 3
            // grid of six Text cells.
            ColumnWidths = columnWidths.ToArray();
            Name = name;
            Section = new MusicCell[rowCount, ColumnWidths.Length];
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < ColumnWidths.Length; j++)
                {
                    var c = new MusicCell
                    {
                        CellType = MusicCellType.Text
                    };
                    Section[i, j] = c;
                }
            }
        }
        #endregion

        #region Properties

        [JsonProperty("Name")]
        [ProtoMember(1)]
        public string Name
        {
            get { return _name; }
            set { _name = value ?? string.Empty; }
        }

        [JsonProperty("ColumnWidths")]
        [ProtoMember(2)]
        public double[] ColumnWidths
        {
            get { return _columnWidths; }
            private set { _columnWidths = value; }
        }

        [JsonProperty("Section")]
        public MusicCell[,] Section
        {
            get { return _section; }
            private set { _section = value; }
        }

        /// <summary>
        /// Section has no ProtoMember, so protobuf-net carries the grid through this container; the
        /// getter flattens the current grid on every call and the setter rebuilds the
        /// two-dimensional array.
        /// </summary>
        [ProtoMember(3)]
        ArrayContainer<MusicCell> ProtoArray
        {
            get
            {
                MusicCell[,] section = Section;
                return section == null ? null : ProtoArrayConverter.ToArrayContainer(section);
            }
            set { Section = ProtoArrayConverter.To2DArray(value); }
        }

        [JsonProperty("AutoRepeat")]
        [ProtoMember(4)]
        public bool AutoRepeat
        {
            get { return _autoRepeat; }
            set { _autoRepeat = value; }
        }


        public int RowCount => Section.GetLength(0);

        public int ColumnCount => Section.GetLength(1);
        #endregion

        #region Methods

        /// <summary>
        /// Dropping the type cache makes the next ContainsMusicCellOfType rescan; the cell hash
        /// needs no reset because it is never cached.
        /// </summary>
        public void AddCell(MusicCell cell, int row, int column)
        {
            Section[row, column] = cell;
            _cellTypes = null;
        }

        /// <summary>
        /// x is the row and y the column; setting a cell drops the type cache, as AddCell does.
        /// </summary>
        public MusicCell this[int x, int y]
        {
            get { return Section[x, y]; }
            set { Section[x, y] = value; _cellTypes = null; }
        }

        public override bool Equals(object obj)
        {
            if (obj is MusicSection)
            {
                return this == (MusicSection) obj;
            }
            return false;
        }

        /// <summary>
        /// Sections are equal when they share dimensions, have the same widths in the same order,
        /// and have cells that are equal position by position under MusicCell's != operator; Name
        /// and AutoRepeat are not compared.
        /// </summary>
        public static bool operator ==(MusicSection a, MusicSection b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            // Return true if the fields match:
            if (a.RowCount == b.RowCount &&
                a.ColumnCount == b.ColumnCount &&
                a.ColumnWidths.SequenceEqual(b.ColumnWidths))
            {
                for (int i = 0; i < a.Section.GetLength(0); i++)
                {
                    for (int j = 0; j < a.Section.GetLength(1); j++)
                    {
                        if (a.Section[i, j] != b.Section[i, j])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool operator !=(MusicSection a, MusicSection b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Like ==, the hash leaves out Name and AutoRepeat.
        /// </summary>
        public override int GetHashCode()
        {
            // Everything == compares is combined with XOR, so the result does not depend on order.
            // Swapping two cells or two widths gives the same hash.
            return 142 ^
                   RowCount ^ 
                   ColumnCount ^
                   GetColumnWidthHashCode() ^
                   GetCellsHashCode();
        }

        /// <summary>
        /// UpdateColumnWidths and ReplaceSection clear the cache. Equal widths cancel under XOR, so
        /// widths {2, 2, 5} give the same width hash as {5}.
        /// </summary>
        private int GetColumnWidthHashCode()
        {
            // The width hash is computed on the first call and then reused until the widths
            // change.
            if (!_columnWidthHashCode.HasValue)
            {
                var code = ColumnWidths.Aggregate(0, (a, b) => a ^ b.GetHashCode());
                _columnWidthHashCode = code;
            }

            return _columnWidthHashCode.Value;
        }

        private int GetCellsHashCode()
        {
            int hash = 0;

            var array = Section;
            int rowUpperBound = array.GetUpperBound(0);
            int columnUpperBound = array.GetUpperBound(1);
            for (int row = array.GetLowerBound(0); row <= rowUpperBound; ++row)
            {
                for (int col = array.GetLowerBound(1); col <= columnUpperBound; ++col)
                {
                    var cell = array[row, col];
                    hash = hash ^ cell.GetHashCode();
                }
            }

            return hash;
        }

        /// <summary>
        /// Each cell is copied through MusicCell.Clone with copySampleText passed on; unlike the
        /// copy constructor, both caches are carried over, the type set as a new HashSet.
        /// </summary>
        public MusicSection Clone(bool copySampleText = true)
        {
            var newSection = new MusicCell[RowCount, ColumnCount];
            for (int i = 0; i < RowCount; i++)
            {
                for (int j = 0; j < ColumnCount; j++)
                {
                    newSection[i, j] = Section[i, j].Clone(copySampleText);
                }
            }

            return new MusicSection
            {
                Name = Name,
                ColumnWidths = ColumnWidths.ToArray(),
                Section = newSection,
                AutoRepeat = AutoRepeat,

                _columnWidthHashCode = _columnWidthHashCode,
                _cellTypes = _cellTypes != null ? new HashSet<MusicCellType>(_cellTypes) : null
            };
        }

        #endregion Methods

        #region ICloneable Members

        /// <summary>
        /// Uses the default argument, so sample text is copied.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion ICloneable Members

        /// <summary>
        /// The first call scans every cell and builds a set of cell types. Later calls answer from
        /// that set alone until cells are replaced through this section.
        /// </summary>
        public bool ContainsMusicCellOfType(MusicCellType type)
        {
            if (_cellTypes == null)
            {
                _cellTypes = new HashSet<MusicCellType>();
                var array = Section;
                int rowUpperBound = array.GetUpperBound(0);
                int columnUpperBound = array.GetUpperBound(1);
                for (int row = array.GetLowerBound(0); row <= rowUpperBound; ++row)
                {
                    for (int col = array.GetLowerBound(1); col <= columnUpperBound; ++col)
                    {
                        var cell = array[row, col];
                        _cellTypes.Add(cell.CellType);
                    }
                }
            }

            return _cellTypes.Contains(type);
        }

        /// <summary>
        /// The new sequence is copied and must match the current width count, since the grid's
        /// columns do not change here; the width hash is then cleared.
        /// </summary>
        public void UpdateColumnWidths(IEnumerable<double> widths)
        {
            // Any failure, including the count mismatch or a null sequence, leaves as an
            // ArgumentOutOfRangeException wrapping the original, and the widths stay as they were.
            try
            {
                double[] widthArray = widths.ToArray();

                if (ColumnWidths.Length != widthArray.Length)
                {
                    throw new ArgumentOutOfRangeException(StringTable.Get(-2074875236), StringTable.Get(-2074875241));
                }

                this.ColumnWidths = widthArray;
                _columnWidthHashCode = null;
            }
            catch (Exception exception)
            {
                throw new ArgumentOutOfRangeException(StringTable.Get(-2074875213), exception);
            }
        }

        public void ReplaceSection(MusicCell[,] newSection)
        {
            int newColumntWidth = newSection.GetLength(1);
            if (newColumntWidth != ColumnCount)
            {
                // ColumnCount still reads the old grid, so only added slots get width 1. Going
                // from 3 to 5 columns keeps widths 0 to 2 and sets 3 and 4 to 1, while going to 2
                // columns truncates the array and the loop does not run.
                Array.Resize(ref _columnWidths, newColumntWidth);
                for (int i = ColumnCount; i < newColumntWidth; i++)
                {
                    ColumnWidths[i] = 1;
                }
            }

            Section = newSection;
            _columnWidthHashCode = null;
            _cellTypes = null;
        }
    }
}
