using System;
using System.Linq;
using Android.Content;
using Android.Gms.Common;
using Android.StandIn;
using FWmobile.Droid;
using FWmobile.Helper;
using FWmobile.Push;

namespace FWmobile.Example
{
    /// <summary>
    /// Boots the app on the stand-in device and plays the device's part: each line of standard input is something that
    /// happens to the device, and every line the device shows is printed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = Array.IndexOf(args, "--server");
            // If --server is the last argument, reading the next one throws before the device
            // boots, outside the loop's try.
            FwSettings.ServerUrl = server >= 0 ? args[server + 1] : "http://127.0.0.1:5080";
            var device = AndroidDevice.Boot(typeof(MainApplication).Assembly, setup: d =>
            {
                d.Shown += line => Console.WriteLine("device: " + line);
                // Registers com.google.android.gms at the version code that GooglePlayServicesUtil
                // reports.
                d.Packages["com.google.android.gms"] = (GooglePlayServicesUtil.GooglePlayServicesVersionCode, true);
            });
            // Waiting here lets all startup output print before the first command is read.
            device.WaitIdle();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        // A blank line splits into no words, so FirstOrDefault gives null and the
                        // loop skips the idle wait.
                        case null:
                            continue;
                        case "push":
                            // Each word splits at its first '=' only: "push pushType=2 a=b=c flag"
                            // gives pushType→"2", a→"b=c" and flag→"". Values cannot hold spaces,
                            // and a repeated key makes ToDictionary throw an ArgumentException,
                            // which the filter below does not catch.
                            device.DeliverMessage(words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
                            break;
                        case "token":
                            device.NewToken();
                            break;
                        case "tap":
                            // A missing id throws IndexOutOfRangeException and a non-number throws
                            // FormatException; both are caught below.
                            device.Tap(int.Parse(words[1]));
                            break;
                        case "action":
                            device.Press(int.Parse(words[1]), int.Parse(words[2]));
                            break;
                        case "home":
                            device.Home();
                            break;
                        case "open":
                            device.Open();
                            break;
                        case "permission":
                            // Only the exact word "granted" counts as granted; any other word is
                            // treated as denied.
                            device.PermissionResult(int.Parse(words[1]), words[2], words[3] == "granted");
                            break;
                        case "nfc":
                            device.NewIntent(new Intent("android.nfc.action.NDEF_DISCOVERED").PutExtra("android.nfc.extra.ID", words[1]));
                            break;
                        case "channel":
                            // Runs on the device via Post; the channel name is rebuilt from the
                            // remaining words with single spaces, so "channel 4 Fire Brigade"
                            // passes 4 and "Fire Brigade".
                            device.Post(() => CrossPushNotificationListener.AndroidNotificationChannelSettings.OpenSettings(int.Parse(words[1]), string.Join(" ", words.Skip(2))));
                            break;
                        case "timers":
                            device.FireTimers();
                            break;
                        case "state":
                            // Prints the ids of the notifications the device currently holds,
                            // comma-separated, next to the two activity flags.
                            Console.WriteLine($"device: running={MainApplication.IsActivityRunning} backgrounded={MainApplication.IsActivityBackgrounded} notifications={string.Join(",", device.Notifications.Keys)}");
                            break;
                        case "quit":
                            return;
                        default:
                            // Any unknown first word prints this usage line.
                            Console.WriteLine("commands: push k=v..., token, tap <id>, action <id> <button>, home, open, permission <code> <name> granted|denied, nfc <tag>, channel <id> <name>, timers, state, quit");
                            break;
                    }
                    // Runs only after a command that did not throw; after a caught error the next
                    // line is read without waiting.
                    device.WaitIdle();
                }
                catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is System.Collections.Generic.KeyNotFoundException)
                {
                    // Only the three exception types in the filter reach here; any other exception
                    // ends the program.
                    Console.WriteLine("error: " + ex.Message);
                }
            }
        }
    }
}
