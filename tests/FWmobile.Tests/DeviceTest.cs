using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Gms.Common;
using Android.StandIn;
using FWmobile.Droid;
using FWmobile.Helper;
using FwPortal;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FWmobile.Tests
{
    /// <summary>
    /// Boots the app on a new stand-in device for each test, against one server stand-in on 127.0.0.1.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        protected static readonly Portal Portal = StartPortal();
        protected readonly AndroidDevice Device;
        protected readonly List<string> Shown = new List<string>();

        protected DeviceTest(Action<AndroidDevice> setup = null)
        {
            FwSettings.ServerUrl = Portal.Url;
            FwSettings.PushToRunWhenActive = null;
            Device = AndroidDevice.Boot(typeof(MainApplication).Assembly, setup: d =>
            {
                d.Shown += line =>
                {
                    lock (Shown)
                    {
                        Shown.Add(line);
                    }
                };
                d.Packages["com.google.android.gms"] = (GooglePlayServicesUtil.GooglePlayServicesVersionCode, true);
                setup?.Invoke(d);
            });
            Device.WaitIdle();
        }

        private static Portal StartPortal()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var portal = new Portal("http://127.0.0.1:" + port);
            portal.Start();
            return portal;
        }

        /// <summary>Runs the action on the device's main thread and waits until the device is idle.</summary>
        protected void Run(Action action)
        {
            Device.Post(action);
            Device.WaitIdle();
        }

        /// <summary>Renders a page that holds the view, as the platform does, and returns the view's renderer.</summary>
        protected TRenderer Render<TRenderer>(View view)
        {
            Run(() => Platform.CreateRendererWithContext(new ContentPage { Content = view }, Device.Top));
            return (TRenderer)Platform.GetRenderer(view);
        }

        /// <summary>An FCM data message from key=value words, as example/ takes them.</summary>
        protected void Push(string words)
        {
            Device.DeliverMessage(words.Split(' ').Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p[1]));
            Device.WaitIdle();
        }

        protected bool WasShown(string text)
        {
            lock (Shown)
            {
                return Shown.Any(line => line.Contains(text));
            }
        }

        public void Dispose() => Assert.Empty(Device.Crashes);
    }
}
