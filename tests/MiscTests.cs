/*
 * Checks assorted helpers. It covers the snXmlNode parser, editor and writer, the ChaTime timer,
 * the rehearsal XML store, ObjectCache's background saves, UDPSocket over loopback, and equality
 * of site host-header bindings. The file tests work on files under TestEnv.PathOf. The network
 * test first finds a free loopback port so that server and client meet on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LorveRel.Model;
using LorveRel.Net;
using Xunit;

namespace LorveRel.Tests
{
    public class MiscTests
    {
        [Fact]
        public void XmlNodeTreeParsesEditsAndWritesBack()
        {
            // The XML declaration and the comment are not children of Root, but they are kept and
            // written back by ToAllXmlString.
            snXmlNode loRoot = snXmlNode.ParseGenericXml("<?xml version=\"1.0\"?>\r\n<!--top-->\r\n<Root><A>1</A><B><C>deep</C></B></Root>");
            // GetChildValue ignores case and looks only at direct children, so C, which sits under
            // B, reads as empty. GetDepChildNode searches deeper.
            Assert.Equal("1", loRoot.GetChildValue("a"));
            Assert.Equal("", loRoot.GetChildValue("C"));
            Assert.Equal("deep", loRoot.GetDepChildNode("c").Value);
            string lcMissing = "";
            // When nothing is found, the ref argument holds the name that was looked for, here
            // 'Missing'.
            Assert.Null(loRoot.GetChildNode("Missing", ref lcMissing, true));
            Assert.Equal("Missing", lcMissing);

            loRoot.SetChildValue("A", "x<y");
            loRoot.SetChildValue("New", "n");
            loRoot.SetChildValue("Skipped", "s", false);
            string lcXml = "<Root>\r\n  <A>x;lt;y</A>\r\n  <B>\r\n    <C>deep</C>\r\n  </B>\r\n  <New>n</New>\r\n</Root>";
            Assert.Equal(lcXml, loRoot.ToXmlString());
            Assert.Equal("<?xml version=\"1.0\"?>\r\n<!--top-->\r\n" + lcXml, loRoot.ToAllXmlString());
            Assert.Equal("x<y", snXmlNode.ParseGenericXml(loRoot.ToAllXmlString()).GetChildValue("A"));

            // Clone copies deeply: changing C in the clone leaves the original's C as it was.
            snXmlNode loClone = (snXmlNode)loRoot.Clone();
            loClone.GetDepChildNode("C").Value = "changed";
            Assert.Equal("deep", loRoot.GetDepChildNode("C").Value);
            Assert.Equal(lcXml.Replace("deep", "changed"), loClone.ToXmlString());

            snXmlNode loChild = new snXmlNode("D", "");
            // Adding the same node twice is refused. The count of 4 is A, B, New and D, and
            // deleting an already removed child returns false.
            Assert.True(loRoot.AddNewChild(loChild));
            Assert.False(loRoot.AddNewChild(loChild));
            Assert.Equal(4, loRoot.Nodes.Count);
            Assert.True(loRoot.DeleteChild(loChild));
            Assert.False(loRoot.DeleteChild(loChild));
            // NameEqual trims spaces and ignores case.
            Assert.True(loRoot.NameEqual(" root "));
            // Mismatched tags make the parser throw Exception.
            Assert.Throws<Exception>(() => snXmlNode.ParseGenericXml("<a><b></a>"));
        }

        [Fact]
        public void HighResolutionTimerMeasuresSeconds()
        {
            ChaTime loTimer = new ChaTime();
            Assert.True(loTimer.TicksPerSecond() > 0);
            long liTicks = loTimer.Ticks();
            // The first interval runs from construction, not from the counter's start.
            Assert.InRange(loTimer.GetElapsedTime(), 0, 0.045);
            Thread.Sleep(50);
            // GetTime reads the time since construction or Reset without starting a new interval.
            double lnTime = loTimer.GetTime();
            Assert.InRange(lnTime, 0.045, 5);
            Assert.InRange(loTimer.GetElapsedTime(), 0.045, 5);
            Assert.InRange(loTimer.GetElapsedTime(), 0, 0.045);
            Assert.True(loTimer.Ticks() > liTicks);
            Assert.True(loTimer.GetAbsoluteTime() >= lnTime);
            loTimer.Reset();
            // Reset restarts the clock that GetTime measures from.
            Assert.True(loTimer.GetTime() < lnTime);
        }

        [Fact]
        public void RehearsalFileKeepsStagesAndNodes()
        {
            string lcFile = TestEnv.PathOf("rehearsal.xml");
            File.WriteAllText(lcFile, "<RehearsalData></RehearsalData>");
            // With an empty root, the stage-node query gives null, while the other readers give
            // empty results.
            Assert.Null(RehearsalAppEnvs.GetRehearsalStageNodes(lcFile));
            Assert.Equal(0, RehearsalAppEnvs.GetRehearsalStageDt(lcFile).Rows.Count);
            Assert.Empty(RehearsalAppEnvs.GetRehearsalStageNodeObjs(lcFile));
            Assert.Equal(0, RehearsalAppEnvs.GetRehearsalStageNodeDt(lcFile).Rows.Count);
            // Stage 2 is added before stage 1. The list keeps that file order, so llStages[1] is
            // First, while the stage DataTable puts First in row 0.
            Assert.True(RehearsalAppEnvs.AddRehearsalStage(new RehearsalStage { IndexNo = "2", Title = "Second" }, lcFile));
            Assert.True(RehearsalAppEnvs.AddRehearsalStage(new RehearsalStage { IndexNo = "1", Title = "First" }, lcFile));
            RehearsalNode loNode = new RehearsalNode { StageIndexNo = "1", IndexNo = "1.1", Title = "Intro", SecondTitle = "Hello", Url = "a.mp4", FileType = "video" };
            Assert.True(RehearsalAppEnvs.AddRehearsalStageNode(loNode, lcFile));
            Assert.True(RehearsalAppEnvs.AddRehearsalStageNode(new RehearsalNode { StageIndexNo = "2", IndexNo = "2.1", Title = "T", SecondTitle = "", Url = "", FileType = "" }, lcFile));

            Assert.Equal(2, RehearsalAppEnvs.GetRehearsalStageNodes(lcFile).Count);
            Assert.Equal("First", RehearsalAppEnvs.GetRehearsalStageNode("1", lcFile).Attributes["Title"].Value);
            Assert.Equal("Intro", RehearsalAppEnvs.GetRehearsalStage("1", lcFile).RehearsalNodes[0].Title);
            List<RehearsalStage> llStages = RehearsalAppEnvs.GetRehearsalStages(lcFile);
            // Each node carries its stage's title as StageName.
            Assert.Equal("First", llStages[1].RehearsalNodes[0].StageName);
            DataTable loStages = RehearsalAppEnvs.GetRehearsalStageDt(lcFile);
            Assert.Equal("First", loStages.Rows[0]["Title"]);
            Assert.Equal(new[] { "1.1", "2.1" }, RehearsalAppEnvs.GetRehearsalStageNodeObjs(lcFile).ConvertAll(poNode => poNode.IndexNo));
            Assert.Equal("Second", RehearsalAppEnvs.GetRehearsalStageNodeDt(lcFile).Rows[1]["StageName"]);
            Assert.Equal("a.mp4", RehearsalAppEnvs.GetRehearsalStageNodeObj("1.1", lcFile).Url);

            loNode.Title = "Opening";
            Assert.True(RehearsalAppEnvs.UpdateRehearsalStageNode(loNode, lcFile));
            Assert.True(RehearsalAppEnvs.UpdateRehearsalStage(new RehearsalStage { IndexNo = "2", Title = "Last" }, lcFile));
            // Updating a stage whose IndexNo is not in the file returns false.
            Assert.False(RehearsalAppEnvs.UpdateRehearsalStage(new RehearsalStage { IndexNo = "9", Title = "None" }, lcFile));
            Assert.Equal("Opening", RehearsalAppEnvs.GetRehearsalStageNodeObj("1.1", lcFile).Title);
            Assert.Equal("Last", RehearsalAppEnvs.GetRehearsalStage("2", lcFile).Title);

            Assert.True(RehearsalAppEnvs.DelRehearsalNode(loNode, lcFile));
            Assert.Null(RehearsalAppEnvs.GetRehearsalStageNodeObj("1.1", lcFile));
            Assert.True(RehearsalAppEnvs.DelRehearsalStage(new RehearsalStage { IndexNo = "2" }, lcFile));
            Assert.Single(RehearsalAppEnvs.GetRehearsalStages(lcFile));

            // llStages was read before the edits, so the table still shows the old title 'Second'.
            // ToDataTable keeps the node list as a column of type List<RehearsalNode>.
            DataTable loTable = RehearsalAppEnvs.ToDataTable(llStages);
            Assert.Equal(typeof(List<RehearsalNode>), loTable.Columns["RehearsalNodes"].DataType);
            Assert.Equal("Second", loTable.Rows[0]["Title"]);
            // A missing file gives null when reading and false when adding.
            Assert.Null(RehearsalAppEnvs.GetRehearsalStages(TestEnv.PathOf("none.xml")));
            Assert.False(RehearsalAppEnvs.AddRehearsalStage(new RehearsalStage(), TestEnv.PathOf("none.xml")));
        }

        [Fact]
        public void ObjectCacheSavesInTheBackgroundAndKeepsTheFirstValue()
        {
            ObjectCache loCache = new ObjectCache();
            loCache.SaveCache("k", 1);
            // SaveCache stores in the background, so the test polls Count instead of reading at
            // once.
            Assert.True(SpinWait.SpinUntil(() => loCache.Count == 1, 5000));
            loCache.SaveCache("k", 2);
            loCache.SaveCache("j", 3);
            Assert.True(SpinWait.SpinUntil(() => loCache.Count == 2, 5000));
            // Saving an existing key keeps the first value: k stays 1.
            Assert.Equal(1, loCache.GetObject("k"));
            loCache.DelObject("k");
            Assert.Null(loCache.GetObject("k"));
            loCache.Clear();
            Assert.Equal(0, loCache.Count);
        }

        [Fact]
        public void UdpMessagesTravelOverLoopback()
        {
            int liPort;
            // Binding to port 0 lets the system choose a free port, which is released again before
            // the server binds it.
            using (UdpClient loProbe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                liPort = ((IPEndPoint)loProbe.Client.LocalEndPoint).Port;
            }
            string lcReceived = null, lcSent = null;
            ManualResetEventSlim loGot = new ManualResetEventSlim(), loDone = new ManualResetEventSlim();
            UDPSocket loServer = new UDPSocket();
            loServer.SocketEvent += lcMsg => { lcReceived = lcMsg; loGot.Set(); };
            loServer.Server("127.0.0.1", liPort);
            UDPSocket loClient = new UDPSocket();
            loClient.SocketEvent += lcMsg => { lcSent = lcMsg; loDone.Set(); };
            loClient.Client("127.0.0.1", liPort);
            loClient.Send("hello");
            Assert.True(loGot.Wait(5000));
            Assert.True(loDone.Wait(5000));
            Assert.Equal("hello", lcReceived);
            // The client reports each send as 'SEND: byte count, text'.
            Assert.Equal("SEND: 5, hello", lcSent);

            // Datagrams in quick succession each arrive whole.
            List<string> llSent = new List<string>(), llReceived = new List<string>();
            // 500 datagrams of 1 to 40 letters are sent without pause. Both lists are sorted
            // before comparing, because arrival order is not checked, only that every datagram
            // arrives whole.
            loServer.SocketEvent += lcMsg => { lock (llReceived) { llReceived.Add(lcMsg); } };
            for (int i = 0; i < 500; i++)
            {
                llSent.Add(new string((char)('a' + i % 26), 1 + i % 40));
                loClient.Send(llSent[i]);
            }
            Assert.True(SpinWait.SpinUntil(() => { lock (llReceived) { return llReceived.Count == 500; } }, 5000));
            llReceived.Sort();
            llSent.Sort();
            Assert.Equal(llSent, llReceived);
        }

        [Fact]
        public void SiteBindingsCompareWithoutTheSiteId()
        {
            // Equals ignores the site id but compares address, port and host header. The header
            // comparison is case-sensitive, and an object of another type is never equal. Equal
            // bindings must give equal hash codes.
            IISWebSiteHostHeader loA = new IISWebSiteHostHeader(1, "127.0.0.1", 80, "shop");
            IISWebSiteHostHeader loB = new IISWebSiteHostHeader(2, "127.0.0.1", 80, "shop");
            Assert.True(loA.Equals(loB));
            Assert.Equal(loA.GetHashCode(), loB.GetHashCode());
            Assert.False(loA.Equals(new IISWebSiteHostHeader(1, "127.0.0.1", 80, "SHOP")));
            Assert.False(loA.Equals(new IISWebSiteHostHeader(1, "127.0.0.1", 81, "shop")));
            Assert.False(loA.Equals("shop"));
        }
    }
}
