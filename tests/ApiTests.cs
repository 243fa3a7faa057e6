/*
 * Runs APIQueryHelper requests against a local ApiServer that each test starts in its constructor
 * and stops in Dispose, since xUnit makes a new instance for every test. The constructor points
 * the helper's URL prefix at that server and gathers Host output lines, so tests can check the
 * warnings shown. Call drives Host until a request's callback has run and checks that it ran
 * exactly once. The tests then read the server's request log, the content lists ContentsHelper
 * keeps and the values StorageHelper saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// APIQueryHelper's calls against stubs/ApiServer on a free loopback port.
/// </summary>
public class ApiTests : IDisposable
{
    private readonly ApiServer.Server server;
    private readonly List<string> output = new List<string>();

    public ApiTests()
    {
        Host.Reset();
        // Lines such as "warning: [3]" land here, so tests can check which error code was shown.
        Host.Output += this.output.Add;
        StorageHelper.Key = com.SoltaTra.Model.ConfigHelper.Key;
        // Port 0 lets the system pick a free port, and server.Url holds the address it got.
        this.server = ApiServer.Server.Start(0);
        APIQueryHelper.UrlPrefix = this.server.Url;
    }

    public void Dispose()
    {
        // Output is a static event on Host, so without this the handler would keep adding a later
        // test's lines to this list.
        Host.Output -= this.output.Add;
        this.server.Stop();
    }

    /// <summary>
    /// Makes the call, runs frames until its callback and returns what the callback got.
    /// </summary>
    private T Call<T>(Action<Action<T>> call) where T : class
    {
        // Counting rather than flagging makes the assertion fail both when the callback never
        // comes and when it comes twice.
        int calls = 0;
        // The class constraint allows null, which the error tests expect as the callback's
        // argument.
        T result = null;
        call(r => { calls++; result = r; });
        // Waiting and then two frames give the request time to finish and its callback time to run
        // on a frame.
        Host.Wait();
        Host.Frame(2);
        Assert.Equal(1, calls);
        return result;
    }

    private void Fetch()
    {
        // The done callback takes no value, so a fixed string stands in for one, and Call's check
        // that exactly one callback ran still applies.
        Call<string>(done => EarlyLearningHelper.QueryEarlyLearningInfo(() => done("done")));
    }

    [Fact]
    public void TheFetchDecryptsTheAppInfoAndKeepsItInPlace()
    {
        // Captured before the fetch so Assert.Same below can prove the list was filled in place,
        // not replaced.
        List<Chapter> objectCards = ContentsHelper.ObjectCards;
        Fetch();

        Assert.StartsWith("get_info flag=", this.server.Log[0]);
        Assert.Contains("deviceid=" + SystemInfo.deviceUniqueIdentifier, this.server.Log[0]);
        Assert.Contains("version=" + com.SoltaTra.Model.ConfigHelper.Version, this.server.Log[0]);
        Assert.Same(objectCards, ContentsHelper.ObjectCards);
        Assert.Equal(8, objectCards.Count);
        Assert.True(objectCards[0].Cache);
        Assert.True(objectCards[4].Locked);
        Assert.Equal(this.server.Url + "sms", EarlyLearningHelper.Basics.SmsURL);
        Assert.Equal("PuzzleGame", ContentsHelper.ChapterGames[1].ClassName);
        Assert.True(EarlyLearningHelper.IsLatestVersion);
        EarlyLearningInfo kept = StorageHelper.Read<EarlyLearningInfo>("earlyLearningInfo");
        Assert.Equal(3, kept.WordCards.Count);
    }

    [Fact]
    public void ADownloadedChapterStaysCached()
    {
        Fetch();
        // The fourth object card has id 104, as the chapterIds check at the end shows; it should
        // stay cached after a second fetch, while the eighth card should not be.
        ContentsHelper.UpdateChapterIds(ContentsHelper.ObjectCards[3].Id);
        Fetch();

        Assert.True(ContentsHelper.ObjectCards[3].Cache);
        Assert.False(ContentsHelper.ObjectCards[7].Cache);
        Assert.Contains(104, StorageHelper.Read<List<int>>("chapterIds"));
    }

    [Fact]
    public void PointsAddUp()
    {
        // The server keeps a running total within a test: 5, then 5 + 3 = 8.
        Assert.Equal("5", Call<string>(done => APIQueryHelper.AwardPoints(5, "share", done)));
        Assert.Equal("8", Call<string>(done => APIQueryHelper.AwardPoints(3, "share", done)));
    }

    [Fact]
    public void APurchaseIsUnpaidUntilTheTestMarksItPaid()
    {
        // Unpaid, the callback gets null and warning code 3 is shown.
        Assert.Null(Call<List<string>>(done => APIQueryHelper.ContentPurchase("105", 0, done)));
        Assert.Contains(this.output, line => line.StartsWith("warning: [3]"));

        this.server.MarkPaid("105");
        List<string> ids = Call<List<string>>(done => APIQueryHelper.ContentPurchase("105", 0, done));

        Assert.Equal(new List<string> { "105" }, ids);
        Fetch();
        // Paying for 105 unlocks the fifth object card only; the sixth stays locked.
        Assert.False(ContentsHelper.ObjectCards[4].Locked);
        Assert.True(ContentsHelper.ObjectCards[5].Locked);
    }

    [Fact]
    public void AnUnknownCartoonResolvesToAnError()
    {
        Assert.Null(Call<Dictionary<string, string>>(done => APIQueryHelper.QueryRealUrl("nowhere", done)));
        Assert.Contains(this.output, line => line.StartsWith("warning: [4]"));
    }

    [Fact]
    public void OfflineNothingIsSentAndTheConnectionErrorIsShown()
    {
        Application.internetReachability = NetworkReachability.NotReachable;

        // With no network the request never reaches the server, so its log stays empty and code
        // 10000 is shown.
        Assert.Null(Call<List<Song>>(done => APIQueryHelper.QueryMusic(0, 1, done)));
        Assert.Empty(this.server.Log);
        Assert.Contains(this.output, line => line.StartsWith("warning: [10000]"));
    }

    [Fact]
    public void CancelledRequestsEndWithoutACallback()
    {
        bool called = false;
        APIQueryHelper.QueryMusic(0, 1, songs => called = true);
        APIQueryHelper.Feedback("Good app", string.Empty, text => called = true);
        // Cancelled before Host waits, so neither request's callback should ever run.
        APIQueryHelper.CancelRequest();
        Host.Wait();
        Host.Frame(2);

        Assert.False(called);
    }
}
