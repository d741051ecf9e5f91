/*
 * Client side of a WebSocket channel to one IP and port. Start opens the socket and wires its
 * events, and SendMessage writes text. Every socket event is relayed to subscribers through
 * ChannelMessage as a string, with "Opened" and "Closed" standing for connection changes.
 */
using System;
using System.Net;
using log4net;
using WebSocket4Net;

namespace Zenvitor.AirPlayer
{
	public class WebChannel
	{
		public delegate void ChannelMessageHanlder(WebChannel sender, string message);

		private IPAddress ipAddr;

		private int port;

		private WebSocket channelSocket;

		private ILog log = LogManager.GetLogger(typeof(WebChannel));

		public string IP
		{
			get
			{
				if (ipAddr == null)
				{
					return "";
				}
				return ipAddr.ToString();
			}
		}

		public string Port => port.ToString();

		public string IPPort => $"{IP}:{port}";

		/// <summary>
		/// Starts with an empty handler so the event can be raised without a null check.
		/// </summary>
		public event ChannelMessageHanlder ChannelMessage = delegate
		{
		};

		public WebChannel(IPAddress ip, int port)
		{
			ipAddr = ip;
			this.port = port;
		}

		public bool Start()
		{
			// An open or pending socket makes Start a no-op; the field is cleared in
			// channelSocket_Closed, after which Start can reconnect.
			if (channelSocket != null)
			{
				return true;
			}
			log.InfoFormat("Starting channel socket: {0}.", IPPort);
			try
			{
				string uri = string.Format("ws://{0}/channel.do?Key={{\"deviceName\":\"{1}\",\"version\":{2},\"castType\":{3}}}", IPPort, AirPlayHelper.AirPlaySvrName, App.ShortVersion, GetWebCastType());
				channelSocket = new WebSocket(uri, "", null, null, "", "", WebSocketVersion.None, null);
				channelSocket.AllowUnstrustedCertificate = false;
				channelSocket.Opened += channelSocket_Opened;
				channelSocket.Error += channelSocket_Error;
				channelSocket.Closed += channelSocket_Closed;
				channelSocket.MessageReceived += channelSocket_MessageReceived;
				// Open is asynchronous, so true means only that connecting began; success or
				// failure arrives later through Opened, Error and Closed.
				channelSocket.Open();
				return true;
			}
			catch (Exception ex)
			{
				channelSocket = null;
				log.ErrorFormat("Error in start channel socket: {0}, {1}.", IPPort, ex.Message);
				return false;
			}
		}

		public void Stop()
		{
			// The field is not cleared here; it becomes null when the Closed event fires.
			channelSocket?.Close();
		}

		public void SendMessage(string message)
		{
			try
			{
				channelSocket?.Send(message);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Error in sending message: {0}, {1}.", ex.Message, message);
			}
		}

		private void channelSocket_Opened(object sender, EventArgs e)
		{
			log.InfoFormat("ChannelSocket Opened: {0}.", IPPort);
			ChannelMessage(this, "Opened");
		}

		private void channelSocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
		{
			log.WarnFormat("channelSocket Errored: {0}.", IPPort);
			log.DebugFormat("channelSocket Errored: {0}.", e.Exception.ToString());
		}

		private void channelSocket_Closed(object sender, EventArgs e)
		{
			log.InfoFormat("channelSocket Closed: {0}.", IPPort);
			channelSocket = null;
			ChannelMessage(this, "Closed");
		}

		private void channelSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			try
			{
				ChannelMessage(this, e.Message);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Errored: {0}, {1}.", ex.Message, e.Message);
			}
		}

		private static int GetWebCastType()
		{
			return 1;
		}
	}
}
