/*
 * Adapts a generic enumerator of string–JsonData pairs to the non-generic IDictionaryEnumerator
 * interface, so that callers can walk the pairs as DictionaryEntry items in the order the wrapped
 * enumerator yields them. Moving and resetting are passed straight to the wrapped enumerator.
 */
using System.Collections;
using System.Collections.Generic;


namespace LitJson
{
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string, JsonData>>
            list_enumerator;

        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }

        // Implementation of the non generic IEnumerator interface

        public object Current
        {
            // Current boxes a new DictionaryEntry on each read, while Key and Value read the pair
            // directly without building one.
            get { return Entry; }
        }

        //Implementation of interface IDictionaryEnumerator
        public DictionaryEntry Entry
        {
            get
            {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry(curr.Key, curr.Value);
            }
        }

        public object Key
        {
            get
            {
                return list_enumerator.Current.Key;
            }
        }

        public object Value
        {
            get
            {
                return list_enumerator.Current.Value;
            }
        }

        // Implementation of the non-generic IEnumerator interface

        public bool MoveNext()
        {
            return list_enumerator.MoveNext();
        }

        public void Reset()
        {
            // Behaves as the wrapped enumerator's Reset does, including any exception it throws.
            list_enumerator.Reset();
        }

    }
}
