// Example host: does the TV plug-in host's part for PinPopupPlugin. Each line of standard input is
// one command (init CALLER, show [JSON], set JSON, hide, key NAME). Commands and timer ticks run
// on one main loop on this thread, and after each the views under the parent layout are printed.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Tizen.NUI;
using Tizen.TV.FLUX;
using Tizen.TV.Service.SAFSdk;

var loop = new MainLoop();
SynchronizationContext.SetSynchronizationContext(loop);
var layout = new Layout();
var plugin = (UIPlugIn)Activator.CreateInstance(Type.GetType("Tizen.TV.Service.PinPopup.PinPopupPlugin, PinPopup"));
bool done = false;

new Thread(() =>
{
    while (Console.ReadLine() is string line)
    {
        loop.Post(_ => Run(line), null);
    }
    loop.Post(_ => done = true, null);
}) { IsBackground = true }.Start();

while (!done)
{
    loop.Next();
    Console.WriteLine("screen:");
    layout.Print(Console.Out, 1);
}

void Run(string line)
{
    string[] words = line.Trim().Split(' ', 2);
    string arg = words.Length > 1 ? words[1] : null;
    try
    {
        switch (words[0])
        {
            case "init": plugin.Init(layout, arg, (sender, data) => Console.WriteLine("callback " + ((JToken)data).ToString(Formatting.None))); break;
            case "show": plugin.Show(arg); break;
            case "set": plugin.SetData(arg); break;
            case "hide": plugin.Hide(); break;
            case "key": FocusManager.Instance.FeedKey(arg); break;
            default: Console.Error.WriteLine("commands: init CALLER, show [JSON], set JSON, hide, key NAME"); break;
        }
    }
    catch (Exception e)
    {
        Console.Error.WriteLine("the plug-in failed: " + e.Message);
    }
}

/// <summary>The host's main loop: runs what is posted to it, in order, on the thread that calls Next.</summary>
class MainLoop : SynchronizationContext
{
    private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

    public override void Post(SendOrPostCallback work, object state) => queue.Add(() => work(state));

    public void Next() => queue.Take()();
}
