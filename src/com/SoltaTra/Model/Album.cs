using System.Collections.Generic;

namespace com.SoltaTra.Model
{
    /// <summary>
    /// A named photo album: its cover and its photos.
    /// </summary>
    public class Album
    {
        public string name;
        public string frontCover;
        public List<string> photos;
    }
}
