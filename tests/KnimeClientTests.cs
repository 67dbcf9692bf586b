/*
 * Exercises the workflow server client against the test host shared through the xUnit "host"
 * collection. Because the collection shares one fixture, these tests never run in parallel with
 * other classes in it. Each test builds a fresh client from the fixture's address and user. The
 * tests cover login, repository listing, description and tag lookup, parameter discovery, and a
 * full create, execute, download and delete cycle, checking the JSON the server returns. One test
 * reads the server's job count at the end, so every job a test creates must be deleted before the
 * test finishes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Authentication;
using Knime.Client.Core;
using Xunit;

namespace Seltezo.Tests
{
    [Collection("host")]
    public class KnimeClientTests
    {
        private readonly HostFixture _server;

        public KnimeClientTests(HostFixture p_server)
        {
            _server = p_server;
        }

        /// <summary>
        /// Defaults to the fixture's valid password; any other value yields a client whose login
        /// the server refuses.
        /// </summary>
        private KnimeClient Client(string p_password = HostFixture.Password)
        {
            return new KnimeClient(_server.Url, HostFixture.User, p_password);
        }

        [Fact]
        public void LoginAcceptsGoodAndRefusesWrongCredentials()
        {
            var client = Client();
            client.Login();
            Assert.True(client.IsAuthenticated);
            // Logout must clear the authenticated flag, so one client object is checked in both
            // states.
            client.Logout();
            Assert.False(client.IsAuthenticated);

            var wrong = Client("wrong");
            // A refused login surfaces as an AuthenticationException from Login, while Validate
            // reports the same refusal as false instead of throwing.
            Assert.Throws<AuthenticationException>(() => wrong.Login());
            Assert.False(wrong.Validate());
        }

        [Fact]
        public void ValidateWithABlankSettingIsFalseAndSendsNothing()
        {
            // An unreachable address would make a login attempt throw or time out.
            var client = new KnimeClient("http://127.0.0.1:1", HostFixture.User, " ");
            // Both calls must return before any request is sent: Validate gives false and
            // GetWorkflows gives null rather than throwing.
            Assert.False(client.Validate());
            Assert.Null(client.GetWorkflows());
        }

        [Fact]
        public void ListsTheRepository()
        {
            // Without a path the listing starts at the repository root, a WorkflowGroup whose
            // first child is the /Examples folder.
            var root = Client().GetWorkflows();
            Assert.Equal("WorkflowGroup", (string)root["type"]);
            Assert.Equal("/Examples", (string)root["children"][0]["path"]);

            var examples = Client().GetWorkflows("/Examples");
            // The children are expected in exactly this order, and the Scoring entry at index 2 is
            // typed Workflow rather than a group.
            Assert.Equal(new[] { "/Examples/Archive", "/Examples/Failing", "/Examples/Scoring" },
                examples["children"].Select(p_child => (string)p_child["path"]).ToArray());
            Assert.Equal("Workflow", (string)examples["children"][2]["type"]);
        }

        [Fact]
        public void SplitsDescriptionAndTagsAtTheMarker()
        {
            var client = Client();
            // The server text is split at a marker: the part before it, trailing newline kept, is
            // the description, and the part after it is the tags.
            Assert.Equal("Scores the rows of a table with a threshold.\n", client.GetWorkflowDescription("/Examples/Scoring"));
            Assert.Equal("scoring,demo", client.GetWorkflowTags("/Examples/Scoring"));
            // With no marker the whole text is the description, no newline is added, and the tags
            // are the empty string rather than null.
            Assert.Equal("Always fails.", client.GetWorkflowDescription("/Examples/Failing"));
            Assert.Equal(string.Empty, client.GetWorkflowTags("/Examples/Failing"));
        }

        [Fact]
        public void ReadsInputParametersAndResourcesThenOutputsFromATemporaryJob()
        {
            var client = Client();
            // Names keep the workflow's own order, not sorted; outputs repeat some input names and
            // add count and kept.
            Assert.Equal(new[] { "threshold", "label", "options", "table" },
                client.GetInputParameters("/Examples/Scoring").Select(p_parameter => p_parameter.Name).ToArray());
            Assert.Equal(new[] { "threshold", "count", "kept", "label", "table" },
                client.GetOutputParameters("/Examples/Scoring").Select(p_parameter => p_parameter.Name).ToArray());
            // Both lookups create a temporary job and delete it again.
            Assert.Equal(0, _server.Server.JobCount);
        }

        [Fact]
        public void RunsAJobEndToEnd()
        {
            var client = Client();
            // CreateJob returns the job as JSON, and its id string is the handle every later call
            // needs.
            string jobId = (string)client.CreateJob("/Examples/Scoring")["id"];
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent("0.8"), "threshold");
                content.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "table");
                // Multipart parts are named after the input parameters, and the table part carries
                // raw bytes that later come back as a resource.
                var job = client.ExecuteJob(jobId, content, 30);
                Assert.Equal("EXECUTION_FINISHED", (string)job["state"]);
                // Outputs are typed JSON values: threshold returns the posted 0.8 as a number and
                // count comes back as an integer.
                Assert.Equal(0.8, (double)job["outputValues"]["threshold"]);
                Assert.Equal(0, (int)job["outputValues"]["count"]);
            }
            using (var stream = new MemoryStream())
            {
                // The resource is fetched by input name and job id and must match the uploaded
                // bytes exactly.
                client.DownloadResource("table", jobId).CopyTo(stream);
                Assert.Equal(new byte[] { 1, 2, 3 }, stream.ToArray());
            }
            // Deleting keeps this job out of the shared server's job count seen by other tests.
            client.DeleteJob(jobId);

            string failingId = (string)client.CreateJob("/Examples/Failing")["id"];
            // The Failing workflow gets one empty part, so the request is well formed and the
            // failure comes from the job itself.
            using (var content = new MultipartFormDataContent { { new StringContent(string.Empty) } })
            {
                // A failed job surfaces as an ApplicationException whose message lists each node
                // error as a Node line followed by its text.
                var error = Assert.Throws<ApplicationException>(() => client.ExecuteJob(failingId, content, 30));
                Assert.Contains("has failed with errors", error.Message);
                Assert.Contains("Node : Row Filter #3", error.Message);
                Assert.Contains("Column 'score' not found", error.Message);
                // A node message without a node still fails the job.
                Assert.Contains("Message : Workflow stopped", error.Message);
            }
            // The failed job still exists after the throw and must be deleted like a finished one.
            client.DeleteJob(failingId);
        }
    }
}
