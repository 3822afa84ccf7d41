/*
 * Defines the WCF contract for reporting errors to a service. ReportError sends one ErrorSample
 * and gets back a ReportErrorResponse that holds a code and a sample id. AddFile takes a sample
 * id, a file name and the file's bytes. Each type that crosses the wire is marked as a data
 * contract with data members, so the nested exception and account types are serialized inside the
 * sample.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

[ServiceContract]
public interface IErrorReporting
{
    [OperationContract]
    CloudWeb.Reporting.v1.Services.ReportErrorResponse ReportError(CloudWeb.Reporting.v1.Services.ErrorSample sample);

    /// <summary>
    /// The sample id it takes is of the kind that ReportErrorResponse.SampleId returns.
    /// </summary>
    [OperationContract]
    CloudWeb.Reporting.v1.Services.AddFileResponse AddFile(string sampleId, string name, byte[] bytes);
}

namespace CloudWeb.Reporting.v1.Services
{
    [DataContract]
    public class ErrorSample
    {
        [DataMember]
        public string App { get; set; }
        [DataMember]
        public DateTime DateTime { get; set; }
        [DataMember]
        public ErrorException Exception { get; set; }
        [DataMember]
        public string Request { get; set; }
        [DataMember]
        public string Group { get; set; }
        [DataMember]
        public SampleAccount Account { get; set; }

        [DataContract]
        public class ErrorException
        {
            [DataMember]
            public string Type { get; set; }
            [DataMember]
            public string Report { get; set; }
            [DataMember]
            public string Source { get; set; }
            [DataMember]
            public string Message { get; set; }
        }

        [DataContract]
        public class SampleAccount
        {
            [DataMember]
            public string Name { get; set; }
        }
    }

    [DataContract]
    public class ReportErrorResponse
    {
        [DataMember]
        public ReportErrorCode Code { get; set; }
        [DataMember]
        public string SampleId { get; set; }
    }

    [DataContract]
    public enum ReportErrorCode
    {
        [EnumMember]
        Saved
    }

    /// <summary>
    /// It has no data members, so the reply to AddFile carries no data.
    /// </summary>
    [DataContract]
    public class AddFileResponse
    {
    }
}
