// Stand-in of the game's score server, not the server itself: answers the game's form posts on 127.0.0.1.
/*
 * Takes plain HTTP/1.1 requests (proxy-style absolute URIs included, whatever the host and path),
 * reads the urlencoded form in the body and answers by its action field, as ServerMessenger,
 * SubmitScoreScreen, HighScoresScreen and SecurityCheck read the replies. Scores and piracy reports
 * live in memory. Each request taken is printed on one line to standard output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class ScoreEntry
{
	public int Id;
	public string Name;
	public int Time;
	public int Melon;
	public int Level;
	public string Site;
}

public class PiracyReport
{
	public string FromUrl;
	public string FromSrc;
}

public class ScoreServer : IDisposable
{
	// The game's own key, salt and IV, as SubmitScoreScreen encrypts with them.
	const string PasswordHash = "PASSWORD_PLACEHOLDER";
	const string SaltKey = "SALT_PLACEHOLDER";
	const string VIKey = "IV_PLACEHOLDER16";
	
	// new Rfc2898DeriveBytes(string, byte[]) derives with 1000 iterations of HMAC-SHA1 over the
	// UTF-8 bytes of the password.
	static readonly byte[] KeyBytes = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(PasswordHash),
		Encoding.ASCII.GetBytes(SaltKey), 1000, HashAlgorithmName.SHA1, 32);
	
	readonly List<ScoreEntry> scores = new List<ScoreEntry>();
	readonly List<PiracyReport> piracyReports = new List<PiracyReport>();
	readonly List<Dictionary<string, string>> logs = new List<Dictionary<string, string>>();
	TcpListener listener;
	
	/// <summary>
	/// Port 0 binds a free port; Port then holds the actual one once started.
	/// </summary>
	public int Port;
	
	public ScoreServer(int port)
	{
		Port = port;
	}
	
	public List<ScoreEntry> Scores
	{
		get { lock (scores) { return new List<ScoreEntry>(scores); } }
	}
	
	public List<PiracyReport> PiracyReports
	{
		get { lock (piracyReports) { return new List<PiracyReport>(piracyReports); } }
	}
	
	// The log forms taken (event, data1..data3, session), in order.
	public List<Dictionary<string, string>> Logs
	{
		get { lock (logs) { return new List<Dictionary<string, string>>(logs); } }
	}
	
	// Keeps a score as a submit would, and returns its id.
	public int Add(ScoreEntry score)
	{
		lock (scores)
		{
			score.Id = scores.Count + 1;
			scores.Add(score);
		}
		return score.Id;
	}
	
	public static void Main(string[] args)
	{
		ScoreServer server = new ScoreServer(args.Length > 0 ? int.Parse(args[0]) : 0);
		server.Start();
		Console.WriteLine("Score server stand-in listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
	
	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, Port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Thread acceptThread = new Thread(AcceptLoop);
		acceptThread.IsBackground = true;
		acceptThread.Start();
	}
	
	public void Stop()
	{
		if (listener != null)
		{
			listener.Stop();
			listener = null;
		}
	}
	
	public void Dispose()
	{
		Stop();
	}
	
	void AcceptLoop()
	{
		TcpListener current = listener;
		while (true)
		{
			TcpClient client;
			try
			{
				client = current.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;	// stopped
			}
			// A thread of its own, so a busy thread pool (the game's own requests wait on it) never holds it up.
			Thread serving = new Thread(delegate () { Serve(client); });
			serving.IsBackground = true;
			serving.Start();
		}
	}
	
	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 10000;
				ReadLine(stream);	// request line: method, URI (absolute or not) and version are all taken as they come
				int length = 0;
				string line;
				while ((line = ReadLine(stream)).Length > 0)
				{
					int colon = line.IndexOf(':');
					if (colon < 0) { continue; }
					string header = line.Substring(0, colon).Trim().ToLowerInvariant();
					string value = line.Substring(colon + 1).Trim();
					if (header == "content-length") { length = int.Parse(value); }
					if (header == "expect" && value.ToLowerInvariant() == "100-continue")
					{
						byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
						stream.Write(goOn, 0, goOn.Length);
					}
				}
				byte[] body = new byte[length];
				stream.ReadExactly(body, 0, length);
				string reply = Answer(ParseForm(Encoding.ASCII.GetString(body)));
				byte[] replyBytes = Encoding.UTF8.GetBytes(reply);
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
					+ replyBytes.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(replyBytes, 0, replyBytes.Length);
			}
			catch (Exception e)
			{
				Console.WriteLine("request failed: " + e.Message);
			}
		}
	}
	
	static string ReadLine(Stream stream)
	{
		StringBuilder line = new StringBuilder();
		int b;
		while ((b = stream.ReadByte()) != '\n')
		{
			if (b < 0) { throw new IOException("connection closed mid-request"); }
			if (b != '\r') { line.Append((char)b); }
		}
		return line.ToString();
	}
	
	static Dictionary<string, string> ParseForm(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&'))
		{
			if (pair.Length == 0) { continue; }
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}
	
	static string Field(Dictionary<string, string> form, string name)
	{
		string value;
		return form.TryGetValue(name, out value) ? value : null;
	}
	
	string Answer(Dictionary<string, string> form)
	{
		List<string> fields = new List<string>();
		foreach (KeyValuePair<string, string> pair in form) { fields.Add(pair.Key + "=" + pair.Value); }
		Console.WriteLine(string.Join(" ", fields));
		
		switch (Field(form, "action"))
		{
			case "ping":
				return "alive";
			case "log":
				lock (logs) { logs.Add(form); }
				return "success";
			case "report_piracy":
				PiracyReport report = new PiracyReport();
				report.FromUrl = Field(form, "fromUrl");
				report.FromSrc = Field(form, "fromSrc");
				lock (piracyReports) { piracyReports.Add(report); }
				return "success";
			case "highscores":
				return HighScores(Field(form, "level"));
			case "submit":
				return Submit(Field(form, "data"));
			default:
				return "error|unknown action";
		}
	}
	
	string HighScores(string levelField)
	{
		int level;
		if (!int.TryParse(levelField, out level)) { return "error|bad level"; }
		List<ScoreEntry> ofLevel = Scores.FindAll(delegate (ScoreEntry s) { return s.Level == level; });
		ofLevel.Sort(delegate (ScoreEntry a, ScoreEntry b) { return a.Time != b.Time ? a.Time.CompareTo(b.Time) : a.Id.CompareTo(b.Id); });
		List<string> entries = new List<string>();
		for (int i = 0; i < ofLevel.Count && i < 10; i++)
		{
			// The reply splits entries on '_' and fields on ',', so those (and the closing ']') are
			// blanked out of names here; the kept score is left as submitted.
			string name = ofLevel[i].Name.Replace('_', ' ').Replace(',', ' ').Replace(']', ' ');
			entries.Add(ofLevel[i].Id + "," + name + "," + ofLevel[i].Time);
		}
		return "success|topScores[" + string.Join("_", entries) + "]";
	}
	
	string Submit(string data)
	{
		string[] parts;
		try
		{
			parts = Decrypt(data).Split('|');
		}
		catch (Exception)
		{
			return "error|bad data";
		}
		ScoreEntry score = new ScoreEntry();
		if (parts.Length != 5 || !int.TryParse(parts[1], out score.Time) || !int.TryParse(parts[2], out score.Melon)
			|| !int.TryParse(parts[3], out score.Level))
		{
			return "error|bad data";
		}
		score.Name = parts[0];
		score.Site = parts[4];
		return "success|scoreId=" + Add(score);
	}
	
	/// <summary>
	/// Undoes SubmitScoreScreen.Encrypt: Base64, then AES-256 CBC with the game's IV, then the zero
	/// padding stripped and the UTF-8 text read.
	/// </summary>
	static string Decrypt(string data)
	{
		// Base64 never holds a space, so one here is a '+' that was posted unescaped.
		byte[] cipher = Convert.FromBase64String(data.Replace(' ', '+'));
		using (Aes aes = Aes.Create())
		{
			aes.Key = KeyBytes;
			byte[] plain = aes.DecryptCbc(cipher, Encoding.ASCII.GetBytes(VIKey), PaddingMode.None);
			int length = plain.Length;
			while (length > 0 && plain[length - 1] == 0) { length--; }
			return Encoding.UTF8.GetString(plain, 0, length);
		}
	}
}
