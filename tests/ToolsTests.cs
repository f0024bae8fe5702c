/*
 * These tests cover the game's tools: FGTimer and Timer countdowns, background file reads and
 * writes, FGAsyncTask and FGThreadedJob threads, FGLog, the UDP hello exchange with the local
 * servers, the ads manager, and version and language settings. Components run inside Host's frame
 * loop, so the tests move time forward with Host.Step or Host.Run. Work on other threads is
 * awaited with Until, which steps frames and sleeps until a condition holds or 2000 tries pass.
 * SumTask and SquareJob record which thread ran what and whether their callbacks fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests : SceneTest
{
    /// <summary>
    /// An empty MonoBehaviour that only hosts coroutines: the executor for a SumTask and the waiter
    /// for a job.
    /// </summary>
    public class Executor : MonoBehaviour
    {
    }

    // Sums 1..1000 on its thread (once its gate opens); its main-thread part waits for the sum (and Hold) and reports it.
    class SumTask : FGAsyncTask
    {
        /// <summary>
        /// -1 means not set yet; Reported stays -1 if the main-thread part never runs.
        /// </summary>
        public long Sum = -1, Reported = -1;
        public int MainThreadId = -1, AsyncThreadId = -1;
        public bool Aborted, Hold;
        /// <summary>
        /// The gate starts open; a test can Reset it to hold the worker thread before it sums.
        /// </summary>
        public ManualResetEventSlim Gate = new ManualResetEventSlim(true);
        /// <summary>
        /// volatile makes the worker's write visible to the main-thread loop, and since it is set
        /// after Sum, a true flag means Sum holds the final value.
        /// </summary>
        volatile bool summed;

        public SumTask(MonoBehaviour executor) : base(executor) { }

        protected override void AsyncThread()
        {
            AsyncThreadId = Thread.CurrentThread.ManagedThreadId;
            Gate.Wait();
            long s = 0;
            // 1 to 1000 adds up to 1000 * 1001 / 2 = 500500.
            for (int i = 1; i <= 1000; i++) s += i;
            Sum = s;
            summed = true;
        }

        protected override IEnumerator OnMainThread()
        {
            while (!summed || Hold) yield return null;
            // The thread id is recorded so the test can check this part ran on the thread that
            // steps the frames.
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Reported = Sum;
        }

        protected override void OnAbort()
        {
            Aborted = true;
        }
    }

    class SquareJob : FGThreadedJob
    {
        public int Input, Output, Finished;

        protected override void ThreadFunction()
        {
            Output = Input * Input;
        }

        protected override void OnFinish()
        {
            // Counts OnFinish calls; the test expects exactly one.
            Finished++;
        }
    }

    // Steps frames (giving the worker threads real time) until the condition holds.
    static void Until(Func<bool> condition)
    {
        // Up to 2000 frames, sleeping 1 ms each so the worker threads get real time; the assert
        // after the loop fails if it timed out.
        for (int i = 0; i < 2000 && !condition(); i++)
        {
            Host.Step();
            Thread.Sleep(1);
        }
        Assert.True(condition());
    }

    static FGTimer NewFGTimer()
    {
        GameObject go = new GameObject("FGTimer");
        FGTimer timer = go.AddComponent<FGTimer>();
        timer.globalText = go.AddComponent<Text>();
        // One step lets the new component start before a test calls InitTimer on it.
        Host.Step();
        return timer;
    }

    // The countdown's text one frame after it starts at seconds
    static string Shown(FGTimer timer, float seconds, int maxTime = 0)
    {
        timer.InitTimer(seconds, maxTime);
        // The text only updates on a frame, so one step is needed before it is read.
        Host.Step();
        return timer.globalText.text;
    }

    [Fact]
    public void L7_Timers()
    {
        Boot();
        int ends = 0;
        Messenger.AddListener(FGTimer.ON_TIMER_END, () => ends++);
        FGTimer refill = Scene.HardLeftToWin.timer;
        refill.InitTimer(2.3f);
        Host.Run(0.5f);
        // Time left is rounded up: 2.3 - 0.5 = 1.8 reads "2s".
        Assert.Equal("2s", refill.globalText.text);
        Host.Run(2f);
        Assert.Equal(1, ends);
        // At zero the end is broadcast once and the text is cleared.
        Assert.Equal(string.Empty, refill.globalText.text);
        refill.InitTimer(5f, 5);
        Host.Run(3f);
        refill.ResetTime();   // back to its max time, counted from now
        Host.Run(1.5f);
        // The countdown restarts at its max of 5, so 5 - 1.5 = 3.5 reads "4s".
        Assert.Equal("4s", refill.globalText.text);

        Host.Click(Scene.FightButton.gameObject);
        Host.Step();
        Assert.True(Scene.Game.IsGameRunning);
        Scene.Timer.Seconds = 2.3f;
        Host.Run(0.5f);
        // The match timer also rounds up: 1.8 s reads "0:02". When it reaches zero the game stops
        // running.
        Assert.Equal("0:02", Scene.Timer.Display.text);
        Host.Run(2.1f);
        Assert.Equal("0:00", Scene.Timer.Display.text);
        Assert.False(Scene.Game.IsGameRunning);

        Timer alone = new GameObject("Timer").AddComponent<Timer>();   // no listener to its end
        alone.Display = alone.gameObject.AddComponent<Text>();
        alone.Seconds = 0.5f;
        Host.Run(1f);
        Assert.Equal("0:00", alone.Display.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FGTimer_shows_only_the_units_that_are_not_zero_and_colours_by_remaining_time()
    {
        FGTimer timer = NewFGTimer();
        // The time is rounded up to 90062 s, which is 1 d, 1 h and 62 s. Only the largest unit and
        // the next one down are shown, and the second is dropped when it is zero: 86431 s gives
        // "1d", 3726 s "1h2m", 3606 s "1h".
        Assert.Equal("1d1h", Shown(timer, 90061.5f));
        Assert.Equal("1d", Shown(timer, 86430.5f));
        Assert.Equal("1h2m", Shown(timer, 3725.5f));
        Assert.Equal("1h", Shown(timer, 3605.5f));
        Assert.Equal("2m6s", Shown(timer, 125.5f));
        Assert.Equal("46s", Shown(timer, 45.5f));
        // With no max time the colour is green.
        Assert.Equal(Color.green, timer.globalText.color);

        // Against a max of 90, 81 s left reads green, 51 s yellow and 21 s red.
        Shown(timer, 80.5f, 90);
        Assert.Equal(Color.green, timer.globalText.color);
        Shown(timer, 50.5f, 90);
        Assert.Equal(Color.yellow, timer.globalText.color);
        Shown(timer, 20.5f, 90);
        Assert.Equal(Color.red, timer.globalText.color);
        timer.SetGreyMode(true);
        // Grey mode makes the case that was green (81 s) yellow.
        Shown(timer, 80.5f, 90);
        Assert.Equal(Color.yellow, timer.globalText.color);

        Shown(timer, 100.5f, 90);
        // A start above the max raises the max to that start rounded up: 100.5 becomes 101.
        Assert.Equal(101, timer.GetMaxTime());
    }

    [Fact]
    public void FGTimer_counter_counts_up_and_once_at_its_max_time_is_reached_and_broadcasts_the_end()
    {
        FGTimer timer = NewFGTimer();
        int reached = 0, ends = 0;
        timer.onTimerReached.AddListener(() => reached++);
        Messenger.AddListener(FGTimer.ON_TIMER_END, () => ends++);
        timer.SetTimerMode(FGTimer.TimerMode.Counter);
        timer.InitTimer(10.5f);
        // In counter mode the time counts up from 10.5: after 2 s, 12.5 rounds up to "13s". With
        // no max time, the reached event never fires.
        Host.Run(2f);
        Assert.Equal("13s", timer.globalText.text);
        Assert.Equal(0, reached);

        timer.InitTimer(0f, 3);
        Host.Run(1.5f);
        // Counting from 0 to a max of 3: 1.5 s reads "2s". Once past 3 s, the reached event and
        // the end broadcast fire once each.
        Assert.Equal("2s", timer.globalText.text);
        Assert.Equal(0, reached);
        Host.Run(2f);
        Assert.Equal(1, reached);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void Timer_pauses_shows_minutes_and_seconds_and_its_countdown_under_the_threshold()
    {
        GameObject go = new GameObject("Timer");
        // The object stays inactive while it is wired up, so the timer's first frame sees all its
        // fields set.
        go.SetActive(false);
        Timer timer = go.AddComponent<Timer>();
        timer.Display = go.AddComponent<Text>();
        timer.CountDownContainer = new GameObject("CountDown");
        timer.CountDownText = timer.CountDownContainer.AddComponent<Text>();
        timer.Seconds = 75.5f;
        float completed = -1;
        int completions = 0;
        timer.Subscribe(v => { completed = v; completions++; });
        go.SetActive(true);
        Host.Step();
        // 75.5 rounds up to 76 s, which is 1 min 16 s. Above the threshold the countdown stays
        // hidden.
        Assert.Equal("1:16", timer.Display.text);
        Assert.False(timer.CountDownContainer.activeSelf);

        timer.Seconds = 2.5f;
        Host.Step();
        // At 2.5 s the timer is under the threshold, so the countdown shows "3".
        Assert.Equal("0:03", timer.Display.text);
        Assert.True(timer.CountDownContainer.activeSelf);
        Assert.Equal("3", timer.CountDownText.text);

        timer.Pause = true;
        // While paused, 5 s pass with no change and no completion.
        Host.Run(5f);
        Assert.Equal(-1, completed);
        Assert.Equal("0:03", timer.Display.text);

        timer.Pause = false;
        Host.Run(3f);
        // Completion runs once and receives 75.5, the Seconds value when the object became active,
        // not the later 2.5.
        Assert.Equal(75.5f, completed);
        Assert.Equal(1, completions);
        Assert.Equal("0", timer.CountDownText.text);
    }

    [Fact]
    public void L8_Background_work()
    {
        string path = Path.Combine(Application.persistentDataPath, "async", "data.bin");
        FGAsyncFile writer = new FGAsyncFile();
        writer.WriteBytes(path, new byte[] { 1, 2, 3 });
        Until(() => writer.IsDone() && !writer.IsBusy());
        FGAsyncFile reader = new FGAsyncFile();
        reader.ReadBytes(path);
        Until(reader.IsDone);
        Assert.Equal(new byte[] { 1, 2, 3 }, reader.GetData());
        string pipe = path + ".fifo";   // a read that waits for the pipe's writer
        // mkfifo returns 0 on success. Opening a FIFO for reading blocks until a writer opens it,
        // so the read stays busy and not done until the write below.
        Assert.Equal(0, mkfifo(pipe, 0x1B6));
        writer.ReadBytes(pipe);
        Assert.True(writer.IsBusy());
        Assert.False(writer.IsDone());
        File.WriteAllBytes(pipe, new byte[] { 4, 5 });
        Until(writer.IsDone);
        Assert.Equal(new byte[] { 4, 5 }, writer.GetData());

        SumTask task = new SumTask(new GameObject("Executor").AddComponent<Executor>());
        task.start();
        // The task is finished once it has reported and its state is back to READY.
        Until(() => task.Reported != -1 && task.GetState() == FGAsyncTask.AsyncTaskState.READY);
        Assert.Equal(500500, task.Reported);
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, task.MainThreadId);
        Assert.NotEqual(task.MainThreadId, task.AsyncThreadId);

        SquareJob job = new SquareJob { Input = 12 };
        job.Start();
        bool waited = false;
        // The job's WaitFor enumerator runs as a coroutine on its own waiter, and waited is set
        // when it ends.
        new GameObject("Waiter").AddComponent<Executor>().StartCoroutine(Wait(job.WaitFor(), () => waited = true));
        Until(() => waited);
        Assert.Equal(144, job.Output);
        Assert.Equal(1, job.Finished);
    }

    /// <summary>
    /// mkfifo comes from libc through P/Invoke, so this test needs a POSIX system.
    /// </summary>
    [DllImport("libc", SetLastError = true)]
    static extern int mkfifo(string path, uint mode);

    static IEnumerator Wait(IEnumerator inner, Action then)
    {
        // Yielding the inner enumerator runs it to the end as a nested coroutine before then is
        // called.
        yield return inner;
        then();
    }

    [Fact]
    public void An_async_file_read_of_a_missing_file_ends_without_data()
    {
        FGAsyncFile reader = new FGAsyncFile();
        reader.ReadBytes(Path.Combine(Application.persistentDataPath, "missing", "none.bin"));
        Until(reader.IsDone);
        Assert.False(reader.ContainData());
        // A failed read still ends as done, with no data and a null result.
        Assert.Null(reader.GetData());
    }

    [Fact]
    public void An_async_task_runs_once_at_a_time_and_an_abort_stops_its_main_thread_part()
    {
        SumTask task = new SumTask(new GameObject("Executor").AddComponent<Executor>());
        // With the gate closed the worker thread blocks before summing, so the task is still
        // running when start is called again.
        task.Gate.Reset();
        task.start();
        Thread thread = task.GetAsyncThread();
        task.start();
        // The second start does not create a second thread.
        Assert.Same(thread, task.GetAsyncThread());
        task.Hold = true;
        task.Gate.Set();
        // Hold keeps the main-thread part waiting after the worker ends, so the thread is gone but
        // the state is still RUNNING.
        Until(() => task.GetAsyncThread() == null);
        Assert.Equal(FGAsyncTask.AsyncTaskState.RUNNING, task.GetState());

        // Abort calls OnAbort and sets READY; once released, the main-thread part never reports,
        // even after five frames.
        task.Abort();
        Assert.True(task.Aborted);
        Assert.Equal(FGAsyncTask.AsyncTaskState.READY, task.GetState());
        task.Hold = false;
        Host.Step(5);
        Assert.Equal(-1, task.Reported);
    }

    [Fact]
    public void L9_Logging()
    {
        Boot();
        // The text is cleared so only this test's lines are compared.
        Scene.Logger.logText.text = string.Empty;
        FGLog.Log("one");
        FGLog.LogWarning("two", Scene.Logger);
        FGLog.LogError("three");
        // Each line is wrapped in its level's colour and ends with a newline. Only the error
        // reaches Errors, which collects errors and exceptions but not warnings.
        Assert.Equal("<color=white>one</color>\n<color=yellow>two</color>\n<color=red>three</color>\n", Scene.Logger.logText.text);
        Assert.Equal(new[] { "Error: three" }, Errors);
    }

    [Fact]
    public void L10_Network_hello()
    {
        List<string> logs = new List<string>();
        // A separate listener keeps every message, because Errors keeps only errors.
        Application.LogCallback onLog = (condition, stack, type) => logs.Add(condition);
        Application.logMessageReceived += onLog;
        // Boot(false) builds the scene without running it to the menu; the hello exchange happens
        // over the stepped frames.
        Boot(false);
        Until(() => logs.Contains("This is the message you received " + LocalGameServers.GreetingReply));
        Assert.Contains("This message was sent from 127.0.0.1 on their port number " + Servers.UdpPort, logs);

        using (UdpClient late = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))   // a host that answers a second late
        {
            Host.Reset();
            Boot(false);
            // The socket was bound to port 0, so the system picked a free port, which the new
            // scene is pointed at.
            Scene.Network.Port = ((IPEndPoint)late.Client.LocalEndPoint).Port;
            bool answered = false;
            // The background task waits for the game's datagram, sleeps a second, then replies
            // "Late" to the endpoint it came from.
            Task.Run(() =>
            {
                IPEndPoint game = new IPEndPoint(IPAddress.Any, 0);
                late.Receive(ref game);
                Thread.Sleep(1000);
                answered = true;
                late.Send(Encoding.ASCII.GetBytes("Late"), 4, game);
            });
            Host.Step(3);
            Assert.False(answered);   // the frames went on without the reply
            Until(() => logs.Contains("This is the message you received Late"));
        }
        // The listener is removed so it does not outlive this test.
        Application.logMessageReceived -= onLog;
    }

    static BannerView Banner(AdsManager ads)
    {
        // The banner lives in the private field adMobBannerView, which is read by reflection.
        return (BannerView)typeof(AdsManager).GetField("adMobBannerView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ads);
    }

    [Fact]
    public void L12_Ads()
    {
        Boot(false);
        AdsManager ads = Scene.Ads;
        // Before the main menu, no rewarded ad is ready.
        Assert.False(ads.IsRewardedAdReady());
        Assert.True(Scene.RunUntilMainMenu(), Scene.Describe());
        Until(() => ads.Initialized);
        Host.Run(1.1f);
        // More than a second after initialization, the banner is shown.
        Assert.True(Banner(ads).IsShown);

        List<string> events = new List<string>();
        ads.onRewardedAdFinished.AddListener(() => events.Add("rewarded"));
        ads.onRewardedAdClosed.AddListener(() => events.Add("rewarded closed"));
        ads.onSkippableAdClosed.AddListener(() => events.Add("skippable closed"));
        ads.onNonRewardedAdDeactivated.AddListener(() => events.Add("non-rewarded off"));
        Assert.True(ads.IsRewardedAdReady());
        ads.ShowRewardedAd();
        Host.Step();   // each ad is closed on the next frame, and loads again
        Assert.True(ads.IsRewardedAdReady());
        // Two short ads in a row both succeed, each adding a "skippable closed".
        Assert.True(ads.ShowShortAd());
        Host.Step();
        Assert.True(ads.ShowShortAd());
        Host.Step();
        ads.showShortAdsWithGameCount = false;   // a skippable ad once the time between ads has passed
        ads.showShortAdsWithElapsedTime = true;
        ads.timeBetweenShortAds = 5;
        Host.Run(4f);
        // After 4 s of the 5 s gap, no ad is shown. At 5.5 s one is, and right after that the next
        // check fails because the wait starts again.
        Assert.False(ads.CheckShowShortAd(true));
        Host.Run(1.5f);
        Assert.True(ads.CheckShowShortAd(false));
        Host.Step();
        Assert.False(ads.CheckShowShortAd(false));

        Scene.GameLogic.areAdsEnabled = false;
        // With ads off, the banner hides, short ads are refused and "non-rewarded off" fires, but
        // the rewarded ad stays ready.
        ads.SetNonRewardedAdsEnabled(false, false);
        Assert.False(Banner(ads).IsShown);
        Assert.False(ads.CheckShowShortAd(true));
        Assert.False(ads.CheckShowShortAd(true));
        Assert.True(ads.IsRewardedAdReady());
        // The three skippable closes come from the two ShowShortAd calls and the CheckShowShortAd
        // that succeeded.
        Assert.Equal(new[] { "rewarded", "rewarded closed", "skippable closed", "skippable closed", "skippable closed", "non-rewarded off" }, events);
        Assert.StartsWith("Error: CheckShowShortAd With time", Assert.Single(Errors));
    }

    [Fact]
    public void L13_Config()
    {
        Boot(false);
        // Parts are weighted from the right by 1000: "01.13.02" is 1*1000000 + 13*1000 + 2, and
        // "2.10" is 2*1000 + 10 = 2010.
        Assert.Equal(1013002, Scene.Config.getIntegerVersion("01.13.02"));
        Assert.Equal(1000000, Scene.Config.getIntegerVersion(Scene.Config.devVersionID));
        Assert.Equal(2010, Scene.Config.getIntegerVersion("2.10"));

        Scene.Config.gameMasterLanguage = TextManager.Language.GameSupportedLanguage.FRENCH;
        // The French master language gives the player language "fr".
        Assert.Equal("fr", Scene.GameLogic.GetPlayerLang());
    }
}
