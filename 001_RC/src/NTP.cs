/*
 * Fetches the current UTC time from an NTP server and keeps an estimate of "now" by adding the
 * real time that has passed since the last good reply. ThreadFunc does the network work: a DNS
 * lookup, a 48-byte client request over UDP, then it reads the server's transmit timestamp.
 * RequestDate and CoRequestDate wrap ThreadFunc in a ThreadOperationWithRetry only when no request
 * is already running. coWaitForOperation polls that operation each frame, then updates IsSuccess,
 * Date and the elapsed-time counter. A non-null operation field marks a request in flight, and
 * CoRequestDate waits until it clears.
 */
using RC.UI;
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class NTP : MonoBehaviour
{
	[SerializeField]
	string ntpServer = "pool.ntp.org";

	[SerializeField]
	int ntpPort = 123;

	/// <summary>
	/// Set by the first Awake; ThreadFunc reads the server name, port and Random through it, so a
	/// request needs an existing instance.
	/// </summary>
	public static NTP Instance { get; private set; }

	ThreadOperationWithRetry<DateTime> operation;

	Random rand = new Random();

	/// <summary>
	/// Server time from the last successful reply, kept unchanged when later requests fail.
	/// </summary>
	DateTime date;


	/// <summary>
	/// Static shortcut that is false when no instance exists, so callers need no null check.
	/// </summary>
	public static bool IsOk { get { return Instance != null && Instance.IsSuccess; } }

	/// <summary>
	/// Example: Date 12:00:00 and TimeAfterSuccessRequest 90.5 give 12:01:30.5.
	/// </summary>
	public DateTime DateNow { get { return date.AddSeconds(TimeAfterSuccessRequest); } }

	public bool IsDateValid { get; private set; }

	public bool IsSuccess { get; private set; }

	/// <summary>
	/// Reset to 0 when a request succeeds and advanced in real time while IsDateValid holds.
	/// </summary>
	float TimeAfterSuccessRequest;

	bool UseComputerClock { get { return false; } }

	public DateTime Date
	{
		get { return date; }

		private set
		{
			date = value;
			DateChanged(date);	
		}
	}

	/// <summary>
	/// Initialised with an empty handler, so the Date setter can invoke it without a null check.
	/// </summary>
	public static event Action<DateTime> DateChanged = (_) => { };

	static ThreadOperationWithRetry<DateTime>.OperationResult ThreadFunc()
	{
		if (SplashDevMenu.isLogDebugInfo) Debug.Log("NTP.ThreadFunc : started, threadID:" + Thread.CurrentThread.ManagedThreadId);

		#region DNS lookup

		IPHostEntry hostEntry;
		var stopwatch = Stopwatch.StartNew();
		try
		{
			// A DNS failure returns a failed result at once, before any socket is opened.
			hostEntry = Dns.GetHostEntry(Instance.ntpServer);

			stopwatch.Stop();
		}
		catch (SocketException e)
		{
			Debug.LogWarning("NTP.ThreadFunc : Dns.GetHostEntry exception: " + e);
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}

		// Picks one of the resolved addresses at random, which spreads requests across the servers
		// the pool name returns.
		var chosenIndex = Instance.rand.Next(hostEntry.AddressList.Length); //choose NTP server address
		var chosenAddress = hostEntry.AddressList[chosenIndex];
		if (SplashDevMenu.isLogDebugInfo) Debug.Log(string.Format("NTP.ThreadFunc : Dns.GetHostEntry duration {0}, chosen address {1}:{2} ({3}/{4})", stopwatch.Elapsed, chosenAddress, Instance.ntpPort, chosenIndex + 1, hostEntry.AddressList.Length));

		#endregion

		// NTP message size (RFC 2030)
		var ntpData = new byte[48];

		//Setting the Leap Indicator, Version Number and Mode values
		ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
		ntpData[2] = 0x06; //Poll interval

		#region UDP Send

		var udpClient = new UdpClient();
		var ep = new IPEndPoint(chosenAddress, Instance.ntpPort);
		// Connecting fixes the default remote endpoint, so Send needs no address and Receive takes
		// replies from that server.
		udpClient.Connect(ep);

		// On timeout Send and Receive throw SocketException, which the catch blocks below turn
		// into a failed result.
		udpClient.Client.SendTimeout = 5000;
		int bytesSent;
		try
		{
			var stopwatch2 = Stopwatch.StartNew();
			bytesSent = udpClient.Send(ntpData, ntpData.Length);
			stopwatch2.Stop();
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("NTP.ThreadFunc : udpClient.Send duration: " + stopwatch2.Elapsed);
		}
		catch (SocketException e)
		{
			Debug.LogWarning("NTP.ThreadFunc : udpClient.Send exception: " + e);
			udpClient.Close();
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}

		// A partial send counts as failure, since the server needs the whole 48-byte request.
		if (bytesSent != ntpData.Length)
		{
			Debug.LogWarning("NTP.ThreadFunc : udpClient.Send failed, bytesSent is " + bytesSent);
			udpClient.Close();
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}
		#endregion

		udpClient.Client.ReceiveTimeout = 10000;

		byte[] response;
		try
		{
			var stopwatch2 = Stopwatch.StartNew();
			response = udpClient.Receive(ref ep);
			stopwatch2.Stop();
			if (SplashDevMenu.isLogDebugInfo) Debug.Log("NTP.ThreadFunc : udpClient.Receive duration: " + stopwatch2.Elapsed);
		}
		catch (SocketException e)
		{
			Debug.LogWarning("NTP.ThreadFunc : udpClient.Receive exception: " + e);
			udpClient.Close();
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}

		udpClient.Close();

		// Any reply that is not exactly 48 bytes is rejected before the timestamp is read.
		if (response.Length != 48)
		{
			Debug.LogWarning(string.Format("NTP.ThreadFunc : udpClient.Receive received {0} bytes, but expected 48", response.Length));
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}

		#region Date Recieved
		// Bytes 40 to 47 hold the server's transmit timestamp: big-endian whole seconds since the
		// NTP epoch, then a 32-bit binary fraction.
		const byte serverReplyTime = 40;
		//Get the seconds part
		var intPart = (uint)(response[serverReplyTime] << 24 | response[serverReplyTime + 1] << 16 | response[serverReplyTime + 2] << 8 | response[serverReplyTime + 3]);

		//Get the seconds fraction
		var fractPart = (uint)(response[serverReplyTime + 4] << 24 | response[serverReplyTime + 5] << 16 | response[serverReplyTime + 6] << 8 | response[serverReplyTime + 7]);

		// Despite its name this is a fraction of a second: 0x80000000 / 2^32 = 0.5.
		var milliseconds = (fractPart / (double)0x100000000L);

		var networkDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(intPart + milliseconds);

		var now = DateTime.UtcNow;


		// Rejects replies more than 365 days away from the device clock as implausible.
		if (Math.Abs((networkDateTime - now).TotalDays) > 365)
		{
			Debug.LogWarning(string.Format("NTP.ThreadFunc : dates mismatch, local {0}, remote {1}", now, networkDateTime));
			return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = false };
		}

		if (SplashDevMenu.isLogDebugInfo) Debug.Log(string.Format("NTP.ThreadFunc : done, received date: {0} {1:HH:mm:ss:fff}",
			networkDateTime.ToShortDateString(), networkDateTime));
		
		#endregion

		return new ThreadOperationWithRetry<DateTime>.OperationResult { IsSuccess = true, Result = networkDateTime };
	}

	void Awake()
	{
		// A second copy destroys its own GameObject, so only the first instance stays across
		// scenes.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// Unscaled time keeps DateNow advancing while Time.timeScale is 0.
		if(IsDateValid)
			TimeAfterSuccessRequest += Time.unscaledDeltaTime;
	}

	public static void RequestDate()
	{
		if (Instance != null)
		{
			Instance.requestDate();
		}
	}

	void requestDate()
	{
		if (!isActiveAndEnabled)
		{			
			return;
		}

		if (UseComputerClock)
		{
			setDateFromComputerClock();

			return;
		}

		if (SplashDevMenu.isLogDebugInfo) Debug.Log("NTP.RequestDate");

		// A request started while another is running is ignored; the running one stays in charge.
		if (operation == null)
		{
			// IsSuccess (and so IsOk) reads false while the request is pending.
			IsSuccess = false;

			operation = new ThreadOperationWithRetry<DateTime>(ThreadFunc, 2, TimeSpan.FromSeconds(1));
			StartCoroutine(coWaitForOperation());
		}
	}

	public IEnumerator CoRequestDate()
	{
		if (!isActiveAndEnabled)
			yield break;

		if (UseComputerClock)
		{
			setDateFromComputerClock();

			yield break;
		}

		requestDate();

		// Returns at once if requestDate started nothing, because operation stays null.
		while (operation != null)
		{
			yield return null;
		}

		if (SplashDevMenu.isLogDebugInfo) Debug.Log("NTP.CoRequestDate : done");
	}

	IEnumerator coWaitForOperation()
	{
		while (!operation.IsDone)
		{
			yield return null;
		}

		var result = operation.Result;
		IsSuccess = result.IsSuccess;

		// On failure Date is kept, and DateNow keeps extrapolating from it.
		if (result.IsSuccess)
		{
			IsDateValid = true;
			TimeAfterSuccessRequest = 0;
			Date = result.Result;
		}

		// Clearing the field allows the next request and ends CoRequestDate's wait loop.
		operation = null;
	}

	void setDateFromComputerClock()
	{
		IsSuccess = true;
		IsDateValid = true;
		Date = DateTime.UtcNow;
	}
}
