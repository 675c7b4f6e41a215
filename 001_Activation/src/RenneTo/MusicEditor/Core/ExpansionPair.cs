#pragma warning disable CA1515 // Consider making public types internal

namespace RenneTo.MusicEditor.Core
{
    /// <summary>
    /// Represents a pair of text expansion hints for a macro and the key press to activate it.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.vendor.example/")]
    public sealed class ExpansionPair
    {
        private const string ValidKeys = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        private string _expansionText;
        private string _keyPress;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpansionPair"/> class.
        /// </summary>
        /// <param name="text">The expansion text.</param>
        /// <param name="key">The key press. Can be null.</param>
        #pragma warning disable CA1065 // Do not raise exceptions in unexpected locations
        public ExpansionPair(string text, char? key = null)
        {
            ExpansionText = text;
            // The key goes through the KeyPress setter, so an invalid character makes the
            // constructor throw.
            KeyPress = key.HasValue ? $"{key.Value}" : null;
        }

        /// <summary>
        /// Gets or sets the expansion text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ExpansionText")]
        public string ExpansionText
        {
            get => _expansionText;
            // null is stored as an empty string, so the getter never returns null.
            set => _expansionText = value ?? string.Empty;
        }

        /// <summary>
        /// Gets or sets the key press. Setting to null disables key activation.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("KeyPress")]
        public string KeyPress
        {
            get => _keyPress;
            set
            {
                // Uppercased before the check, so 'a' is accepted and stored as "A". Only one
                // character from A–Z or 0–9 is allowed. An empty string, several characters or an
                // accented letter throws.
                var tmp = value?.ToUpperInvariant();
                if (tmp is null || tmp.Length == 1 && ValidKeys.Contains(tmp))
                {
                    _keyPress = tmp;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException(nameof(value),
                        "KeyPress property must be a single digit or a letter in [a-z], value is ignored if key pressed with Shift or Ctrl."
                    );
                }
            }
        }
    }
}
