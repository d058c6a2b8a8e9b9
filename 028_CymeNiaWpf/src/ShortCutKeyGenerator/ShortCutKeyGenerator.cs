/*
 * Hands out shortcut keys in a fixed order: digits 1 to 9, then letters A to Z, 35 in all. A
 * counter indexes the list on each TryGetShortCutKey call until the list is exhausted, and Reset
 * starts again from the first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CymeNia.Common.Annotations;

namespace CymeNia.Wpf.ShortCutKeyGenerator
{
    [UsedImplicitly]
    public class ShortCutKeyGenerator : IShortCutKeyGenegator
    {
        private readonly List<string> _availableKeysList;
        private readonly KeyConverter _keyConverter;

        /// <summary>
        /// Index of the next entry to hand out; equals the list count once all entries are used.
        /// </summary>
        private int _generatedKeysCount;

        public ShortCutKeyGenerator()
        {
            _keyConverter = new KeyConverter();
            _availableKeysList = new List<string>();

            AddNumbersToAvailableKeys();
            AddLettersToAvailableKeys();

            _generatedKeysCount = 0;
        }

        public bool TryGetShortCutKey(out ShortCutKey shortCutKey)
        {
            if (_generatedKeysCount == _availableKeysList.Count)
            {
                shortCutKey = null;
                return false;
            }

            // The counter advances even if conversion fails, so that entry is skipped on later
            // calls. Example: the tenth call reads index 9, which is "A".
            var description = _availableKeysList.ElementAt(_generatedKeysCount++);
            var key = (Key?)_keyConverter.ConvertFromString(description);
            shortCutKey = key != null ? new ShortCutKey((Key)key, description) : null;
            return shortCutKey != null;
        }

        public void Reset()
        {
            _generatedKeysCount = 0;
        }

        private void AddNumbersToAvailableKeys()
        {
            _availableKeysList.AddRange(Enumerable.Range(1, 9).Select(n => n.ToString()));
        }

        private void AddLettersToAvailableKeys()
        {
            // Codes 65 to 90 are the characters A to Z.
            _availableKeysList.AddRange(Enumerable.Range(65, 26).Select(i => ((char)i).ToString()));
        }
    }

    public class ShortCutKey
    {
        public Key Key { get; private set; }
        public string Description { get; private set; }

        public ShortCutKey(Key key, string description)
        {
            Description = description;
            Key = key;
        }
    }
}
