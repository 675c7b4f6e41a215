/*
 * Stores text shortcuts, each mapped to an array of ExpansionPair values, and a collection of
 * them. The single-item Add refuses a shortcut already present, and Replace finds its target, both
 * ignoring case. Entries are added one at a time or in bulk, updated in place by Replace, exported
 * as a read-only dictionary, or merged from a folder of JSON files through the bulk Add. Each
 * addition swaps in a new Pairs array instead of changing the old one.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace RenneTo.MusicEditor.Core
{
    /// <summary>
    ///     A structure representing a shortcut.
    /// </summary>
    [DataContract(Namespace = "http://www.musicnotation.example/")]
    public sealed class ShortcutTextExpansion
    {
        #region Constructors

        /// <summary>
        /// Both arguments may be omitted: the setters turn a null shortcut into an empty string and
        /// null expansions into an empty array, and a given sequence is copied by ToArray.
        /// </summary>
        public ShortcutTextExpansion(string shortcut = null, IEnumerable<ExpansionPair> expansion = null)
        {
            Shortcut = shortcut;
            Expansions = expansion != null ? expansion.ToArray() : null;
        }

        #endregion Constructors

        #region Fields

        private string _shortcut;
        private ExpansionPair[] _expansions;

        #endregion Fields

        #region Properties

        [JsonProperty("Shortcut")]
        public string Shortcut
        {
            get { return _shortcut; }
            set { _shortcut = value ?? string.Empty; }
        }

        [JsonProperty("Expansions")]
        public ExpansionPair[] Expansions
        {
            get { return _expansions; }
            set { _expansions = value ?? new ExpansionPair[0]; }
        }

        #endregion Properties
    }

    [DataContract(Namespace = "http://www.musicnotation.example/")]
    public sealed class ShortcutTextExpansions
    {
        #region Fields

        private ShortcutTextExpansion[] _pairs;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Pairs is never null after construction; passing no pairs gives an empty array.
        /// </summary>
        public ShortcutTextExpansions(IEnumerable<ShortcutTextExpansion> pairs = null)
        {
            if (pairs != null)
            {
                Pairs = pairs.ToArray();
            }
            else
            {
                Pairs = new ShortcutTextExpansion[0];
            }
        }

        #endregion Constructors

        #region Properties

        [JsonProperty("Pairs")]
        public ShortcutTextExpansion[] Pairs
        {
            get { return _pairs; }
            private set { _pairs = value; }
        }

        #endregion Properties

        #region Methods

        public bool Add(ShortcutTextExpansion pair)
        {
            ArgumentGuard.NotNull(pair, StringTable.Get(-2074875314));
            // Matching uses ordinal rules and ignores case, so adding "Ab" when "aB" exists
            // returns false and changes nothing.
            if (Pairs.Any(p => p.Shortcut.Equals(pair.Shortcut, System.StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }

            // A new array one slot longer is built and swapped in, so an array obtained earlier
            // from Pairs is left as it was.
            var newPairs = new ShortcutTextExpansion[Pairs.Length + 1];
            System.Array.Copy(Pairs, newPairs, Pairs.Length);
            newPairs[Pairs.Length] = pair;
            Pairs = newPairs;
            return true;
        }

        public void Add(IEnumerable<ShortcutTextExpansion> pairs)
        {
            ArgumentGuard.NotNull(pairs, StringTable.Get(-2074875271));
            // Existing entries seed the set, and HashSet.Add keeps the first of any items the
            // comparer treats as equal, so current entries win over incoming ones; the new array
            // follows the set's enumeration order.
            var hashSet = new HashSet<ShortcutTextExpansion>(Pairs, new ShortcutTextExpansionComparer());
            foreach (var pair in pairs)
            {
                hashSet.Add(pair);
            }

            Pairs = hashSet.ToArray();
        }

        /// <summary>
        ///     Replace the current expansion with the given expansion.
        /// </summary>
        /// <param name="pair">
        ///     The new expansion and its shortcut. The shortcut
        ///     must exist in the backing store for the replace operation to
        ///     succeed, otherwise Add should be used.
        /// </param>
        /// <returns>
        ///     true if the replace operation succeed, otherwise false.
        /// </returns>
        public bool Replace(ShortcutTextExpansion pair)
        {
            ArgumentGuard.NotNull(pair, StringTable.Get(-2074875314));
            var origPair = Pairs.FirstOrDefault(p => p.Shortcut.Equals(pair.Shortcut, System.StringComparison.OrdinalIgnoreCase));
            if (origPair == null)
            {
                return false;
            }

            // The matched entry is changed in place and takes the incoming array itself, so
            // holders of that entry see the new expansions and share the array with pair.
            origPair.Expansions = pair.Expansions;
            return true;
        }

        public ReadOnlyDictionary<string, ExpansionPair[]> ToPairDictionary()
        {
            // Keys are looked up ignoring case, the same rule Add and Replace use.
            return ArgumentGuard.ToReadOnlyDictionary(Pairs, a => a.Shortcut, a => a.Expansions, System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An expansion set is a folder of JSON files, each holding expansions. A shortcut that an
        /// earlier file (in name order) already has keeps that file's expansions.
        /// </summary>
        public static ShortcutTextExpansions LoadFolder(string folder)
        {
            var expansions = new ShortcutTextExpansions();
            string[] files = System.IO.Directory.GetFiles(folder);
            // Sorting by name, ignoring case, makes the merge order independent of how the file
            // system lists files: a.json is read before B.json.
            System.Array.Sort(files, System.StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                // Each file must deserialize to a whole collection, whose Pairs are merged by the
                // bulk Add.
                expansions.Add(JsonHelper.Deserialize<ShortcutTextExpansions>(System.IO.File.ReadAllText(file)).Pairs);
            }
            return expansions;
        }
        #endregion Methods
    }
}
