/*
 * Pairs an Id with a string-keyed map of string lists; Words starts null.
 */
using System.Collections.Generic;

namespace com.SoltaTra.Model
{
    public class HandWriting
    {
        public int Id;
        public Dictionary<string, List<string>> Words;
    }
}
