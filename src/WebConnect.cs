/*
 * Finds phones on the local network through UDP broadcast announcements, keeps one WebChannel per
 * announced ip:port, and on a StartCast request opens a single WebMiraData WebSocket that carries
 * the screen stream. StartListening runs a background loop that parses each datagram with
 * CheckIfValidDeviceDiscoveryProto and creates a channel for any address not yet known; channel
 * traffic comes back through OnChannelMessage. The static webChannels map is guarded by
 * webChannelsMutex, while curMiraData holds the one active data connection and is cleared when it
 * reports Closed. WebMiraData sorts incoming binary packets into H.264 frame data, short text
 * commands or whole images, and raises MiraData, which WebConnect republishes as WebImageReceived.
 */
using Zenvitor.AirPlayer.Properties;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WebSocket4Net;

namespace Zenvitor.AirPlayer
{
    public static class WebConnect
    {
        /// <summary>
        /// Each event starts with an empty delegate, so the class raises them without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public static event EventHandler WebDataConnected = delegate { };
        public static event EventHandler WebDataDisConnected = delegate { };
        public static event EventHandler AndroidAppInfoUpdated = delegate { };
        public static event WebImageReceivedEventHandler WebImageReceived = delegate { };
        /// <summary>
        /// Starts true, meaning no listen loop is running; the loop sets it false while it runs and
        /// back to true when it exits, and StopListening sets it true to end the loop.
        /// </summary>
        private static bool endListening = true;
        private static bool suspendListening = false;
        /// <summary>
        /// Tri-state: -1 until NotifyCastServerStarted is first called, then 1 for started and 0
        /// for stopped. Starting at -1 makes the first call always count as a change.
        /// </summary>
        private static int castServerStatus = -1;
        /// <summary>
        /// The one active data connection. It is set in StartDataSocket and cleared on failure or
        /// on a Closed message; a non-null value makes later StartCast requests reuse it.
        /// </summary>
        private static WebMiraData curMiraData = null;
        private static ILog log = LogManager.GetLogger(typeof(WebConnect));
        public static bool DataSocketDisabled { get; set; } = false;
        private static object webChannelsMutex = new object();
        /// <summary>
        /// Keyed by the "ip:port" text of each channel; every read and write goes through
        /// webChannelsMutex because the listen loop, the channel callbacks and
        /// NotifyCastServerStarted run on different threads.
        /// </summary>
        private static Dictionary<string, WebChannel> webChannels = new Dictionary<string, WebChannel>();

        public static bool UsingFrameData
        {
            // True only while a data connection exists and that connection has decoded at least
            // one H.264 frame rather than whole images.
            get { return curMiraData != null && curMiraData.UsingFrameData; }
        }

        public static void StartListening()
        {
            // A second call while the loop runs does nothing; endListening only becomes false once
            // the background task has started.
            if (!endListening)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    endListening = false;
                    //listen on 4486 and 34486.
                    UdpClient udpClient = CreateUdpClient(4486) ?? CreateUdpClient(34486) ?? throw new InvalidOperationException("No discovery port could be opened.");
                    // Receive blocks for at most one second and then throws; the empty catch below
                    // swallows that, so the loop rechecks endListening about once a second even
                    // when no broadcasts arrive.
                    udpClient.Client.ReceiveTimeout = 1000;
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);

                    while (!endListening)
                    {
                        // While suspended, the loop does not read datagrams, so no new channels
                        // are created, but it keeps running and can still be stopped.
                        if (!suspendListening)
                        {
                            try
                            {
                                var recv = Encoding.ASCII.GetString(udpClient.Receive(ref endPoint));
                                // Only well-formed DeviceDiscovery announcements reach channel
                                // creation; any other datagram is dropped.
                                if (CheckIfValidDeviceDiscoveryProto(recv, out IPAddress ip, out int port))
                                {
                                    if (!WebChannelExist(ip, port))
                                    {
                                        CreateWebChannel(ip, port);
                                    }
                                }
                            }
                            catch { }
                        }
                        // Short pause between reads, taken on every pass, including while
                        // suspended.
                        Thread.Sleep(50);
                    }
                    udpClient.Close();
                }
                catch (Exception e)
                {
                    log.Error("Error in listening: " + e.Message);
                }

                // Reached after a normal stop and after a failure to open either port, so
                // StartListening can be called again later.
                endListening = true;
                log.Info("Listening stopped.");
            });
        }

        public static void SuspendListening()
        {
            suspendListening = true;
            log.Info("Listening suspended.");
        }

        public static void ResumeListening()
        {
            suspendListening = false;
            log.Info("Listening resumed.");
        }

        /// <summary>
        /// Closes the data connection and lets discovery continue; the channels are kept.
        /// </summary>
        public static void DisConnect()
        {
            StopDataSocket();
            ResumeListening();
        }

        /// <summary>
        /// Tears down everything in order: the data connection, then every channel (null means keep
        /// none), then the listen loop.
        /// </summary>
        public static void StopAll()
        {
            StopDataSocket();
            CloseWebChannels(null);
            StopListening();
        }

        private static void StopListening()
        {
            endListening = true;
        }

        public static void NotifyCastServerStarted(bool started)
        {
            // Repeated calls with the same value send nothing; only a change of state is
            // broadcast, to every channel, on a background task.
            int state = started ? 1 : 0;
            if (castServerStatus != state)
            {
                castServerStatus = state;
                Task.Factory.StartNew(() =>
                {
                    foreach(var wc in GetAllWebChannels())
                    {
                        NotifyCastServerStarted(wc);
                    }
                }); 
            }
        }

        private static void StopDataSocket()
        {
            // Only asks the socket to close; curMiraData is cleared later, when the Closed message
            // arrives through OnMiraMessage.
            curMiraData?.Stop();
        }

        /// <summary>
        /// Both strings come from a StartCast JSON message. The port must parse and fall in
        /// 1..65535, so "0" or "70000" is rejected and logged, and false is returned.
        /// </summary>
        private static bool StartDataSocket(string ipStr, string portStr, int appVersion, int appID)
        {
            if (!IPAddress.TryParse(ipStr, out IPAddress ip))
            {
                log.ErrorFormat("Invalid ip str: {0}, will not start data socket.", ipStr);
                return false;
            }

            int port = 0;
            if (!int.TryParse(portStr, out port))
            {
                log.ErrorFormat("Invalid port: {0}, will not start data socket.", portStr);
                return false;
            }

            if (port <= 0 || port > UInt16.MaxValue)
            {
                log.ErrorFormat("Invalid port: {0}, will not start data socket.", port);
                return false;
            }

            WebMiraData newMiraData = new WebMiraData(ip, port);
            newMiraData.AndroidAppVersion = appVersion;
            newMiraData.AndroidAppID = appID;
            newMiraData.MiraMessage += OnMiraMessage;
            newMiraData.MiraData += OnMiraData;
            // Set before Start so that an Opened message, which OnMiraMessage accepts only from
            // curMiraData, is not discarded as coming from a stale connection.
            curMiraData = newMiraData;
            bool started = newMiraData.Start();
            if (!started)
            {
                curMiraData = null;
            }
            // True means the socket was created and asked to open, not that it is connected; the
            // connection is reported later through WebDataConnected.
            return started;
        }

        static void OnMiraData(WebMiraData sender, WebImageReceivedEventArgs args)
        {
            // Subscribers always see a null sender; the image or frame data travels in args.
            WebConnect.WebImageReceived(null, args);
        }

        static void OnMiraMessage ( WebMiraData sender, string message )
        {
            // Messages from any WebMiraData other than the current one are ignored, so a late
            // Closed from an earlier connection cannot clear a newer one.
            if (sender == null || sender != curMiraData)
            {
                return;
            }

            if (message == "Opened")
            {
                WebConnect.WebDataConnected(sender, EventArgs.Empty);
            }
            else if (message == "Closed")
            {
                // Cleared before the event is raised, so a handler or a later StartCast sees no
                // active connection and may start a new one.
                curMiraData = null;
                WebConnect.WebDataDisConnected(sender, EventArgs.Empty);
            }
        } //end of OnMiraMessage(sender, message)

        static bool CheckIfValidDeviceDiscoveryProto(string data, out IPAddress ipAddr, out int port)
        {
            ipAddr = IPAddress.Any;
            port = 0;
            try
            {
                var json = JsonConvert.DeserializeObject(data);
                if (JsonHelper.GetJsonItemStrValue(json as JToken, "Key") == "DeviceDiscovery")
                {
                    string ipStr = JsonHelper.GetJsonItemStrValue(json as JToken, "IP");
                    string portStr = JsonHelper.GetJsonItemStrValue(json as JToken, "PORT");
                    // Short-circuits: when the IP fails to parse, the port is left at 0.
                    return IPAddress.TryParse(ipStr, out ipAddr) && int.TryParse(portStr, out port);
                }
            }
            catch (Exception e)
            {
                log.Error("Error pasing: " + e.Message);
            }
            
            return false;
        } //end of CheckIfValidDeviceDiscoveryProto(data, out ipAddr, out port)

        /// <summary>
        /// VersionCode is read as text and parsed, so a missing or non-numeric value leaves appVer
        /// at 0. That keeps the connection below both the heartbeat and H.264 version thresholds in
        /// WebMiraData.
        /// </summary>
        static void UpdateAndroidAppInfo(JToken json, out int appVer, out int appID)
        {
            appVer = 0;
            string str = JsonHelper.GetJsonItemStrValue(json, "VersionCode");
            if (!string.IsNullOrEmpty(str))
            {
                int.TryParse(str, out appVer);
            }

            appID = JsonHelper.GetJsonItemIntValue(json, "IDCode");

            log.InfoFormat("Android app id: {0}, version:{1}.", appID, appVer);
        } //end of UpdateAndroidInfo(json, out appVer, appID)

        /// <summary>
        /// Returns null instead of throwing, for example when the port is already bound, so
        /// StartListening can chain a second port with ??.
        /// </summary>
        static UdpClient CreateUdpClient ( int port )
        {
            try
            {
                UdpClient udp = new UdpClient(port);
                log.InfoFormat("UPD client created on port {0}", port);
                return udp;
            }
            catch (Exception e)
            {
                log.InfoFormat("Failed to create udp client: {0}, {1}.", port, e.Message);
            }
            return null;
        }  //end of CreateUdpClient(port)


        /// <summary>
        /// Returns null both for an empty key and for a key with no channel.
        /// </summary>
        static WebChannel GetWebChannel(string ipPort)
        {
            WebChannel wc;
            if (!string.IsNullOrEmpty(ipPort))
            {
                lock(webChannelsMutex)
                {
                    wc = webChannels.ContainsKey(ipPort) ? webChannels[ipPort] : null;
                }
            }
            else
            {
                return null;
            }

            return wc;
        } //end of GetWebChannel(ipPort)

        static WebChannel[] GetAllWebChannels()
        {
            lock(webChannelsMutex)
            {
                // Returns a snapshot copy so callers can loop over it, and send messages, without
                // holding the lock.
                return webChannels.Values.ToArray();
            }
        } //end of GetAllWebChannels()

        static bool WebChannelExist(IPAddress ip, int port)
        {
            if (ip != null && port > 0)
            {
                lock(webChannelsMutex)
                {
                    // The key is built the same way as the map key, "ip:port", so it must match
                    // WebChannel.IPPort for an existing channel to be found. A null ip or a port
                    // of 0 or less counts as not present.
                    return webChannels.ContainsKey(string.Format("{0}:{1}", ip.ToString(), port.ToString()));
                }
            }

            return false;
        } //end of WebChannelExist(ip, port)

        /// <summary>
        /// The channel is constructed before the lock and thrown away unstarted if another thread
        /// added the same key first, so each key has only one started channel.
        /// </summary>
        static void CreateWebChannel(IPAddress ip, int port)
        {
            WebChannel wc = new WebChannel(ip, port);
            string ipPort = wc.IPPort;
            lock (webChannelsMutex)
            {
                if (webChannels.ContainsKey(ipPort))
                {
                    return;
                }

                webChannels.Add(ipPort, wc);
            }

            // Subscribed and started outside the lock, so callbacks raised during Start that take
            // webChannelsMutex cannot deadlock on this thread.
            wc.ChannelMessage += OnChannelMessage;
            wc.Start();
        } //end of CreateWebChannel(ip, port)

        static void CloseWebChannels(WebChannel exceptOne)
        {
            lock(webChannelsMutex)
            {
                foreach(var k in webChannels)
                {
                    // The kept channel keeps its subscription and is not stopped; every other
                    // channel is unsubscribed before Stop, so its own Closed message does not come
                    // back into CloseWebChannel.
                    if (exceptOne != k.Value)
                    {
                        k.Value.ChannelMessage -= OnChannelMessage;
                        k.Value.Stop();
                    }
                }
                webChannels.Clear();
                if (exceptOne != null)
                {
                    // The map is cleared in full and the kept channel is added back under its own
                    // key, leaving exactly one entry.
                    webChannels.Add(exceptOne.IPPort, exceptOne);
                }
            }
        } //end of CloseWebChannels(exceptOne)

        /// <summary>
        /// Removes under the lock but calls Stop outside it; an unknown or empty key does nothing.
        /// </summary>
        static void CloseWebChannel(string ipPort)
        {
            WebChannel wc = GetWebChannel(ipPort);
            if (wc != null)
            {
                lock(webChannelsMutex)
                {
                    webChannels.Remove(ipPort);
                }
                wc.Stop();
            }
        } //end of CloseWebChannel(ipPort)

        static void OnChannelMessage (WebChannel sender, string message)
        {
            if (sender == null)
            {
                return;
            }

            // Plain "Closed" and "Opened" strings are channel state messages; anything else is
            // treated as JSON from the phone.
            if (message == "Closed")
            {
                CloseWebChannel(sender.IPPort);
            }
            else if (message == "Opened")
            {
                //Notified server started
                NotifyCastServerStarted(sender);
            }
            else
            {
                try
                {
                    var json = JsonConvert.DeserializeObject(message);
                    if (JsonHelper.GetJsonItemStrValue(json as JToken, "Action") == "StartCast")
                    {
                        if (DataSocketDisabled)
                        {
                            return;
                        }

                        // Only one data connection exists at a time; a second StartCast while one
                        // is active, even from another phone, is ignored.
                        if (curMiraData != null)
                        {
                            //use current data socket
                            return;
                        }

                        string ipStr = JsonHelper.GetJsonItemStrValue(json as JToken, "IP");
                        // The key here is "Port", while discovery announcements use "PORT".
                        string portStr = JsonHelper.GetJsonItemStrValue(json as JToken, "Port");
                        int appVer = 0;
                        int appID = 0;

                        UpdateAndroidAppInfo(json as JToken, out appVer, out appID);

                        // When the main form already reports a mirroring mode other than None, the
                        // request is logged and dropped before any socket is opened.
                        if (MainForm.Instance.MirroringType != CommLib.MirrorType.None)
                        {
                            log.InfoFormat("Already connected, will not start cast {0}:{1}.", ipStr, portStr);
                            return;
                        }

                        log.InfoFormat("StartCast: {0}:{1}", ipStr, portStr);
                        StartDataSocket(ipStr, portStr, appVer, appID);
                    }
                }
                catch (Exception e)
                {
                    // Bad JSON or a failure while starting is only logged; the channel stays open.
                    log.InfoFormat("Errored: {0}, {1}, {2}.", e.Message, sender.IP, message);
                    //Discard error data
                }
            }
        }

        static void NotifyCastServerStarted(WebChannel wc)
        {
            if (wc != null)
            {
                // Builds {"Action":"NotifyCastServer","CastServerStarted":true} when the status is
                // 1, and false for 0 or for -1 before any status is known.
                string message = string.Format("{{\"Action\":\"NotifyCastServer\",\"CastServerStarted\":{0}}}", (castServerStatus > 0) ? "true" : "false");
                wc.SendMessage(message);
                log.InfoFormat("Notified cast server started to {0}: {1}.", wc.IPPort, castServerStatus);
            }
        } //end of NotifyCastServerStarted(wc)

    } //end of class WebConnect

    /// <summary>
    /// Carries either a decoded Image (whole-image path) or FramePtr with FrameSize (H.264 path);
    /// the members of the other path stay at their defaults.
    /// </summary>
    public class WebImageReceivedEventArgs : EventArgs
    {
        public Image Image { get; set; }
        public IntPtr FramePtr { get; set; }
        public bool UpdateSize { get; set; }
        public Size NewSize { get; set; }
        public int FrameSize { get; set; }
    }

    public class WebMiraData
    {
        public int AndroidAppVersion { get; set; }
        public int AndroidAppID     { get; set; }

        public delegate void MiraMessageHanlder(WebMiraData sender, string message);
        public event MiraMessageHanlder MiraMessage = delegate { };

        public delegate void MiraDataHandler(WebMiraData sender, WebImageReceivedEventArgs args);
        public event MiraDataHandler MiraData = delegate { };

        private WebSocket dataSocket;
        private Size imageSize = Size.Empty;
        private bool needUpdateImageSize;
        /// <summary>
        /// True from Opened until Closed; the heartbeat loop and the H.264 parse loop both run only
        /// while it is true.
        /// </summary>
        private bool dataConnected;
        //heart beat
        private int heartBeatIndexReq;
        /// <summary>
        /// Last index echoed back by the phone; a value below heartBeatIndexReq when checked means
        /// the reply has not arrived.
        /// </summary>
        private int heartBeatIndexRsp;
        private const int MinAndroidAppHasHeartBeat = 156;
        public const int MinAndroidAppWithH264 = 211;
        //end of heart beat
        private bool usingFrameData;

        /// <summary>
        /// Static, so the "Image from data socket got." message is logged once per process, not
        /// once per connection.
        /// </summary>
        static bool dataSocketWaitingImage = true;
        private ConcurrentQueue<byte[]> h264DataQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Null until the first frame is queued; AddDataToH264ProcQueue starts the parse task only
        /// when this is null, and Closed resets it so the next connection starts a new one.
        /// </summary>
        private Task h264ParseTask;

        //video packets assembly.
        private List<byte[]> messageDataSegments = new List<byte[]>();
        private IPAddress ipAddr;
        private int port;

        /// <summary>
        /// Taken from Environment.TickCount at construction and used as the decoder session handle
        /// for this connection.
        /// </summary>
        private int decodeSessionID;

        private int frameEnterIndex;
        /// <summary>
        /// Counts frames built from several segments; it wraps at 1000 and then starts a background
        /// garbage collection.
        /// </summary>
        private int segentFrameCount;


        private ILog log = LogManager.GetLogger(typeof(WebMiraData));

        public bool UsingFrameData
        {
            get { return usingFrameData; }
        }

        static WebMiraData()
        {
            // Runs once per process, before the first WebMiraData is created, so the decoder is
            // ready before any session is opened.
            H264DecoderWrapper.InitializeAll();
        }

        public ulong SessionID { get; private set; }
        public string IP
        {
            get
            {
                return ipAddr == null ? "" : ipAddr.ToString();
            }
        }

        public string Port
        {
            get
            {
                return port.ToString();
            }
        }

        public string IPPort
        {
            get { return string.Format("{0}:{1}", IP, port); }
        }

        public WebMiraData(IPAddress ip, int port)
        {
            this.ipAddr = ip;
            this.port = port;
            this.SessionID = IPAddressPortToUlong(ipAddr, port);
            decodeSessionID = Environment.TickCount;
        } //end of constructor

        public bool Start()
        {
            // Calling Start again while a socket exists returns true without opening a second one.
            if (dataSocket != null)
            {
                return true;
            }

            try
            {
                dataSocket = new WebSocket(
                    string.Format("ws://{0}/mirror.do", IPPort),
                    "",
                    null,
                    null,
                    "",
                    "",
                    WebSocketVersion.None,
                    null);

                dataSocket.AllowUnstrustedCertificate = false;

                dataSocket.Opened += dataSocket_Opened;
                dataSocket.Error += dataSocket_Error;
                dataSocket.Closed += dataSocket_Closed;
                dataSocket.MessageReceived += dataSocket_MessageReceived;
                dataSocket.DataReceived += dataSocket_DataReceived;
                // Open returns without waiting for the connection; success or failure is reported
                // later through the Opened, Error and Closed handlers.
                dataSocket.Open();

                return true;
            }
            catch (Exception e)
            {
                log.Error("Error: " + e.Message);
                // After a failure the field is cleared so a later Start can try again.
                dataSocket = null;
            }

            return false;
        } //end of Start()

        public void Stop()
        {
            // All cleanup happens in dataSocket_Closed, once the socket reports it has closed.
            dataSocket?.Close();
        } //end of Stop()

        #region Heart of socket
        /// <summary>
        /// Runs a three-step cycle every 5 s: step 0 sends "cmd-HeartBeat-Req:1", step 1 checks 5 s
        /// later that the reply index caught up and only logs a warning if not, step 2 idles. Then
        /// both indexes reset, so each request index is 1 and one request goes out every 15 s.
        /// </summary>
        void DataHeartBeat()
        {
            heartBeatIndexReq = 0;
            heartBeatIndexRsp = 0;

            Task.Factory.StartNew(() =>
            {
                int cnt = 0;
                // The loop stops on its own once Closed sets dataConnected to false, at the latest
                // after the current 5 s sleep.
                while (dataConnected)
                {
                    if (cnt == 0)
                    {
                        heartBeatIndexReq++;
                        try
                        {
                            dataSocket?.Send("cmd-HeartBeat-Req:" + heartBeatIndexReq.ToString());
                        }
                        catch (Exception e)
                        {
                            log.Error("Error in sent hearbeat:" + e.Message);
                        }
                    }
                    else if (cnt == 1 && heartBeatIndexReq > 0)
                    {
                        if (heartBeatIndexRsp < heartBeatIndexReq)
                        {
                            log.WarnFormat("Lost heart beat {0}, {1}, might disconnected.",
                                heartBeatIndexReq.ToString(),
                                heartBeatIndexRsp.ToString());
                        }
                    }

                    Thread.Sleep(5000);
                    cnt++;
                    if (cnt >= 3)
                    {
                        cnt = 0;
                        heartBeatIndexReq = 0;
                        heartBeatIndexRsp = 0;
                    }
                }
            });
        } //end of DataHeartBeat()

        #endregion Heart of socket

        #region Socket event handling

        private void dataSocket_Opened(object sender, EventArgs e)
        {
            log.Info("Opened");
            // Allows one resolution request per connection for apps without H.264 support.
            needUpdateImageSize = true;
            dataConnected = true;
            MiraMessage(this, "Opened");

            // Apps below version 156 get no heartbeat requests.
            if (AndroidAppVersion >= MinAndroidAppHasHeartBeat)
            {
                DataHeartBeat();
            }
        }

        private void dataSocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            log.Error("Error: " + e.Exception.Message);
        }

        private void dataSocket_Closed(object sender, EventArgs e)
        {
            log.Info("Closed");

            dataConnected = false;
            // Clearing the socket lets Start open a new one on this same object.
            dataSocket = null;
            imageSize = Size.Empty;
            AndroidAppID = 0;
            AndroidAppVersion = 0;
            usingFrameData = false;

            // Drops queued frames that were never decoded; the parse loop has already been told to
            // stop by dataConnected being false.
            while (h264DataQueue.Count > 0)
            {
                byte[] framedata;
                h264DataQueue.TryDequeue(out framedata);
                framedata = null;
            }

            messageDataSegments.Clear();
            // Clearing the task reference lets the first frame of a later connection start a fresh
            // parse task.
            h264ParseTask = null;
            this.log.Info("Data cleaned.");

            // Raised last, after all state is reset, so the receiver can start a new connection at
            // once.
            MiraMessage(this, "Closed");
        }

        private void dataSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }

        private void dataSocket_DataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null || e.Data.Length == 0)
            {
                return;
            }

            // Only apps at or above version 211 use the four-byte header. The fourth byte selects
            // the case: 1 queues the whole packet, header included; 0 stores a middle segment; 2
            // ends a frame. Packets that match none of these fall through to the text and image
            // handling below.
            if (AndroidAppVersion >= MinAndroidAppWithH264)
            {
                if (e.Data.Length > 4 && e.Data[0] == 0 && e.Data[1] == 0 && e.Data[2] == 0)
                {
                    if (e.Data[3] == 1)
                    {
                        AddDataToH264ProcQueue(e.Data);
                        return;
                    }
                    else if (e.Data[3] == 0)
                    {
                        messageDataSegments.Add(e.Data);
                        return;
                    }
                    else if (e.Data[3] == 2)
                    {
                        byte[] framedata;
                        //is a single package frame data
                        if (messageDataSegments.Count == 0)
                        {
                            // With no stored segments, a packet tagged 2 is a complete frame on
                            // its own; only its 4-byte header is removed.
                            framedata = new byte[e.Data.Length - 4];
                            Array.Copy(e.Data, 4, framedata, 0, framedata.Length);
                            AddDataToH264ProcQueue(framedata);
                            return;
                        }

                        //Is end data of a segment,
                        //collect all data assemble frame data.
                        messageDataSegments.Add(e.Data);

                        //Calculate total bytes
                        int totalBytes = 0;
                        // Example: stored segments of 1004 and 1004 bytes plus this 504-byte end
                        // packet give 2512 bytes, minus 3 × 4 header bytes, for a frame of 2500
                        // bytes.
                        for (int i = 0; i < messageDataSegments.Count; i++)
                        {
                            totalBytes += messageDataSegments[i].Length;
                        }
                        //Remove 4 bytes header
                        totalBytes -= 4 * messageDataSegments.Count;

                        framedata = new byte[totalBytes];
                        int sizeCopied = 0;

                        //Cpollect data without head
                        for (int i = 0; i < messageDataSegments.Count; i++)
                        {
                            int sizeToCopy = messageDataSegments[i].Length - 4;
                            Array.Copy(messageDataSegments[i], 4, framedata, sizeCopied, sizeToCopy);
                            // Each segment is released as soon as it is copied, and the list is
                            // cleared after queueing, so the next frame starts with no segments.
                            messageDataSegments[i] = null;
                            sizeCopied += sizeToCopy;
                        }
                        AddDataToH264ProcQueue(framedata);
                        segentFrameCount++;
                        messageDataSegments.Clear();
                        if (segentFrameCount >= 1000)
                        {
                            segentFrameCount = 0;
                            Task.Factory.StartNew(() =>
                            {
                                GC.Collect();
                            });
                        }
                        return;
                    }
                }
            }


            // Packets under 50 bytes are treated as ASCII commands and never as images.
            if (e.Data.Length < 50) //not a single image data
            {
                try
                {
                    string str = Encoding.ASCII.GetString(e.Data);
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (str.StartsWith("cmd-HeartBeat"))
                        {
                            // Only the heartbeat reply changes state here; the GetMP reply is
                            // logged.
                            OnHeartBeatRespond(str);
                        }
                        else if (str.StartsWith("cmd-GetMP-Resp"))
                        {
                            log.Info(str);
                        }
                        else if (str.StartsWith("cmd-Resolution-Resp"))
                        {
                            // A resolution reply drops any partly collected frame segments.
                            messageDataSegments.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error try parsing str data: " + ex.Message);
                }

                return;
            }

            Image img = null;
            try
            {
                // Any other packet is decoded as a whole image; if decoding fails, the error is
                // logged and the packet is dropped.
                img = System.Drawing.Image.FromStream(new MemoryStream(e.Data));
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error pasing img data, {0}, {1}.", IP, ex.Message);
                img = null;
            }

            if (img != null)
            {
                if (dataSocketWaitingImage)
                {
                    log.Info("Image from data socket got.");
                    dataSocketWaitingImage = false;
                }

                // UpdateSize is true only for the first image and whenever the size changes, and
                // NewSize always carries the current size.
                bool sizeUpdated = imageSize != img.Size;
                if (sizeUpdated)
                {
                    imageSize = img.Size;
                }

                MiraData(this, new WebImageReceivedEventArgs
                {
                    Image = img,
                    UpdateSize = sizeUpdated,
                    NewSize = img.Size
                });

                // Only apps below version 211 are asked, once per connection, for a width of 720
                // when the first image is narrower than that.
                if (AndroidAppVersion < MinAndroidAppWithH264)
                {
                    if (needUpdateImageSize)
                    {
                        //If Width too small, might lagging..., let's taje it out.
                        if (img.Width < 720)
                        {
                            dataSocket?.Send("cmd-Resolution-Req:720");
                            needUpdateImageSize = false;
                        }
                    }
                }
            }
        }
        #endregion Socket event handling

        #region Messages process
        private void OnHeartBeatRespond(string str)
        {
            // Everything after the first 19 characters must parse as an int to update the reply
            // index; a shorter string, or a suffix that does not parse, leaves the index
            // unchanged.
            int prefixLen = 19;
            if (str.Length > prefixLen)
            {
                int idx = 0;
                if (int.TryParse(str.Substring(prefixLen), out idx))
                {
                    heartBeatIndexRsp = idx;
                }
            }
        }
        #endregion Messages process
        #region Process data

        private void AddDataToH264ProcQueue(byte[] data)
        {
            if (data != null)
            {
                // Counts every queued frame; the parse task is started on the first frame and
                // keeps draining the queue afterwards.
                frameEnterIndex++;
                h264DataQueue.Enqueue(data);

                if (h264ParseTask == null)
                {
                    this.h264ParseTask = Task.Factory.StartNew(H264ParseProc);
                }
                data = null;
            }
        }

        /// <summary>
        /// Runs on its own task for the life of one connection: it opens a decoder session, polls
        /// the queue every 5 ms while connected, decodes each frame and raises MiraData, and closes
        /// the session once the connection closes.
        /// </summary>
        private void H264ParseProc()
        {
            //Open session
            H264DecoderWrapper.InitializeSession(decodeSessionID);

            while(dataConnected)
            {
                byte[] frameData;
                if (h264DataQueue.Count <= 0)
                {
                    Thread.Sleep(5);
                    continue;
                }

                if (!h264DataQueue.TryDequeue(out frameData))
                {
                    Thread.Sleep(5);
                    continue;
                }

                //Do parse.
                int bmpDataWidth = 0,
                    bmpDataHeight = 0;
                // The decoder reports the picture width and height through the out values; they
                // stay 0 when it gives no size.
                H264DecoderWrapper.DecodeDataAsAVFrame(decodeSessionID, frameData, out bmpDataWidth, out bmpDataHeight);

                // The element size of a byte is 1, so ptrSize equals frameData.Length. The
                // unmanaged buffer receives a copy of the same bytes that were passed to the
                // decoder.
                int ptrSize = Marshal.SizeOf(frameData[0]) * frameData.Length;
                IntPtr buffer = Marshal.AllocHGlobal(ptrSize);
                try
                {
                    Marshal.Copy(frameData, 0, buffer, frameData.Length);
                    frameData = null;
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    //erorr parse frame data.
                }

                if (!usingFrameData)
                {
                    log.Info("Use H264 frame data.");
                    usingFrameData = true;
                }

                Size imgSize = new Size(bmpDataWidth, bmpDataHeight);

                bool sizeChanged = false;
                // The stored size changes only when the decoder gives both dimensions; otherwise
                // the event carries a 0×0 NewSize with UpdateSize false.
                if (bmpDataWidth > 0 && bmpDataHeight > 0)
                {
                    sizeChanged = imageSize != imgSize;
                    if (sizeChanged)
                    {
                        imageSize = imgSize;
                        log.InfoFormat("New image size: {0}.", imageSize.ToString());
                    }
                }

                MiraData(this, new WebImageReceivedEventArgs
                {
                    FramePtr = buffer,
                    FrameSize = ptrSize,
                    UpdateSize = sizeChanged,
                    NewSize = imgSize
                });
            }

            H264DecoderWrapper.UnInitializeSession(decodeSessionID);
        }

        #endregion Process data

        #region Utiles

        /// <summary>
        /// Expects a dotted four-part IPv4 text; each part is parsed as a number and shifted into
        /// one byte of the top half of the result, and the port is added into the low half.
        /// </summary>
        private ulong IPAddressPortToUlong(IPAddress ipAddress, int port)
        {
            var ips = ipAddress.ToString().Split(new char[] { '.' });
            ulong ipBits = ulong.Parse(ips[0]) << 56 |
                ulong.Parse(ips[1]) << 48 |
                ulong.Parse(ips[2]) << 40 |
                ulong.Parse(ips[3]) << 32;
            ulong portBits = (ulong)port;
            return ipBits + portBits;
        }
        #endregion Utiles
    } //end of class WebMiraData
} //end of namespace
