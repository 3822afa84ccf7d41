/*
 * Checks that error reports reach the cloud stub. The test points reporting at the stub through an
 * environment variable, then reports one exception and one plain error. It polls the stub's folder
 * until two sample folders hold a Log.txt. Then it loads each sample.xml and checks the app, the
 * account and the fields of each group.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Quaretix.Installer.Bootstrap.Tests
{
    [Collection("cloud")]
    public class ErrorReportingTests
    {
        private readonly CloudStub cloud;

        public ErrorReportingTests(CloudStub cloud)
        {
            this.cloud = cloud;
        }

        [Fact]
        public void ReportsExceptionsAndErrorsWithTheLog()
        {
            // This is set before the report calls so that they use the stub's address.
            Environment.SetEnvironmentVariable("QUARETIX_REPORTING_URL", cloud.Url + "Reporting/v1/Services/ErrorReporting.svc");
            try
            {
                throw new InvalidOperationException("Disk is full");
            }
            catch (Exception exception)
            {
                ErrorReporting.ReportException(exception, "Bootstrap");
            }
            ErrorReporting.ReportError("Download failed", "Dependencies");

            var reported = new string[0];
            // The wait allows up to 300 polls of 100 ms, about 30 s. After that, the count check
            // below fails the test.
            for (var waited = 0; reported.Length < 2 && waited < 300; waited++)
            {
                Thread.Sleep(100);
                // Only folders that already hold Log.txt count, so a sample is read only once its
                // log is present.
                reported = Directory.GetDirectories(cloud.Folder).Where(sample => File.Exists(Path.Combine(sample, "Log.txt"))).ToArray();
            }
            Assert.Equal(2, reported.Length);
            // Samples are keyed by Group, so two samples with the same group would make
            // ToDictionary throw.
            var samples = reported.Select(sample => XElement.Load(Path.Combine(sample, "sample.xml")))
                                  .ToDictionary(sample => Value(sample, "Group"));
            foreach (var sample in samples.Values)
            {
                Assert.Equal("Installer", Value(sample, "App"));
                Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, Value(sample, "Name"));
            }
            Assert.Equal(typeof(InvalidOperationException).FullName, Value(samples["Bootstrap"], "Type"));
            Assert.Equal("Disk is full", Value(samples["Bootstrap"], "Message"));
            // The text passed to ReportError is expected in the Request field.
            Assert.Equal("Download failed", Value(samples["Dependencies"], "Request"));
        }

        private static string Value(XElement sample, string name)
        {
            // Matches on local name, so XML namespaces are ignored. Single throws unless exactly
            // one element anywhere in the sample has that name.
            return sample.Descendants().Single(element => element.Name.LocalName == name).Value;
        }
    }
}
