/*
 * Data-contract record of one recently opened file, holding its file name, a name and when it was
 * last opened.
 */
using System;
using System.Runtime.Serialization;

namespace Lie.Client.Domain {
    [DataContract()]
    public class RecentFile {
        [DataMember()]
        public string FileName { get; set; }
        [DataMember()]
        public System.DateTime LastOpened { get; set; }
        [DataMember()]
        public string Name { get; set; }
    }
}
