/*
 * Maps the storage endpoint's JSON reply. Download reads Success, takes Result as the file URL,
 * and puts Code and Message into its error.
 */
using System;
using System.Runtime.Serialization;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Bootstrap
{
    [DataContract]
    class StorageResponse
    {
        [DataMember(Name = "success")]
        public bool Success { get; set; }
        [DataMember(Name = "result")]
        public string Result { get; set; }
        [DataMember(Name = "exception")]
        public Exception Exception { get; set; }
        [DataMember(Name = "code")]
        public int Code { get; set; }
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
