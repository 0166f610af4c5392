// Stand-in for the NetEase IM SDK: the account folders that carry messages between the clients on one machine (no network).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace NIM
{
    /// <summary>
    /// One login of this process to an account, and the folders that carry messages between the clients on this machine.
    /// Every account has a folder under <see cref="Root"/>. A message to the account is written there as a ".tmp" file and
    /// moved to ".msg" once complete, so a reader never sees half a message; its name starts with the server time. The file
    /// "owner" holds the id of the client that logged in to the account last. The logged-in client looks at its account's
    /// folder every 0.2 s: it takes the ".msg" files in the order sent, reads and deletes them and hands the messages to
    /// TalkAPI. When "owner" holds another client's id, a newer login has taken the account over: it stops looking and
    /// reports the kick-out once.
    /// </summary>
    internal sealed class Mailbox
    {
        /// <summary>Environment variable naming the folder that holds the account folders; unset: "SydaTia-NIM" in the temp folder.</summary>
        public const string RootVariable = "NIM_STANDIN_DIR";

        private const int PollIntervalMs = 200;
        private const string OwnerFileName = "owner";
        private const string MessageExtension = ".msg";

        private static long sequence;

        private readonly object sync = new object();
        private readonly string folder;
        private readonly string ownerPath;
        private readonly string clientId = Guid.NewGuid().ToString("N");
        private Timer timer;
        private volatile bool stopped;

        public Mailbox(string account)
        {
            Account = account;
            folder = AccountFolder(account);
            ownerPath = Path.Combine(folder, OwnerFileName);
        }

        /// <summary>Account this mailbox receives for.</summary>
        public string Account { get; private set; }

        /// <summary>Folder holding the account folders: NIM_STANDIN_DIR, else "SydaTia-NIM" in the temp folder.</summary>
        public static string Root
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable(RootVariable);
                return string.IsNullOrEmpty(configured) ? Path.Combine(Path.GetTempPath(), "SydaTia-NIM") : configured;
            }
        }

        /// <summary>Folder of an account (IM accounts are "im_" + the user id).</summary>
        public static string AccountFolder(string account)
        {
            return Path.Combine(Root, account);
        }

        /// <summary>
        /// Leaves a message from sender in the folder of message.ReceiverID, stamped with the server time now.
        /// It waits there until a client logged in as that account takes it; it is dropped when the folder can't be written.
        /// </summary>
        public static void Post(string sender, NIMIMMessage message)
        {
            ulong time = ClientAPI.ServerTimeNow();
            string clientMsgId = string.IsNullOrEmpty(message.ClientMsgID) ? Guid.NewGuid().ToString() : message.ClientMsgID;
            string text = message is NIMTextMessage textMessage ? textMessage.TextContent ?? string.Empty : string.Empty;
            string receiverFolder = AccountFolder(message.ReceiverID);
            // time first, so that the names sort in the order sent
            string name = string.Format(CultureInfo.InvariantCulture, "{0:D15}-{1:D10}-{2:N}",
                time, Interlocked.Increment(ref sequence), Guid.NewGuid());
            try
            {
                Directory.CreateDirectory(receiverFolder);
                string temporary = Path.Combine(receiverFolder, name + ".tmp");
                File.WriteAllText(temporary, sender + "\n" + time.ToString(CultureInfo.InvariantCulture) + "\n" + clientMsgId + "\n" + text);
                File.Move(temporary, Path.Combine(receiverFolder, name + MessageExtension));
            }
            catch (Exception e) when (IsFileError(e))
            {
                // dropped
            }
        }

        /// <summary>Takes the account over (writes this client's id to "owner") and starts polling the folder.</summary>
        /// <exception cref="IOException">The folder can't be written.</exception>
        public void Open()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(ownerPath, clientId);

            lock (sync)
            {
                timer = new Timer(Poll, null, Timeout.Infinite, Timeout.Infinite);
                timer.Change(0, Timeout.Infinite);
            }
        }

        /// <summary>Stops polling; no message is handed on afterwards. The owner file stays, the next login overwrites it.</summary>
        public void Stop()
        {
            lock (sync)
            {
                stopped = true;
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>One look at the folder (on a pool thread; the next one is scheduled when this one ends).</summary>
        private void Poll(object state)
        {
            try
            {
                if (stopped)
                {
                    return;
                }

                string owner = ReadOwner();
                if (!string.IsNullOrEmpty(owner) && owner != clientId)
                {
                    Stop();
                    ClientAPI.OnKickedOut(this);
                    return;
                }

                // A listing made while messages arrive may hold a newer one and miss older ones; the second listing has
                // every message up to the newest of the first (a sender writes them one after the other).
                string[] first = MessageFiles();
                if (first.Length == 0)
                {
                    return;
                }
                string newest = first[first.Length - 1];
                foreach (string path in MessageFiles().Where(path => string.CompareOrdinal(path, newest) <= 0))
                {
                    if (stopped)
                    {
                        return;
                    }
                    NIMTextMessage message = Take(path);
                    if (message != null)
                    {
                        TalkAPI.Deliver(message);
                    }
                }
            }
            finally
            {
                lock (sync)
                {
                    if (!stopped && timer != null)
                    {
                        timer.Change(PollIntervalMs, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>Content of "owner"; null when it can't be read now (missing, or being written).</summary>
        private string ReadOwner()
        {
            try
            {
                using (var stream = new FileStream(ownerPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd().Trim();
                }
            }
            catch (Exception e) when (IsFileError(e))
            {
                return null;
            }
        }

        /// <summary>Complete messages in the folder, oldest first.</summary>
        private string[] MessageFiles()
        {
            try
            {
                return Directory.GetFiles(folder, "*" + MessageExtension)
                    .OrderBy(path => path, StringComparer.Ordinal)
                    .ToArray();
            }
            catch (Exception e) when (IsFileError(e))
            {
                return new string[0];
            }
        }

        /// <summary>Takes one message file: reads and deletes it. Null when it is gone or can't be read now (tried again at the
        /// next look), or it is not a message.</summary>
        private NIMTextMessage Take(string path)
        {
            try
            {
                string content = File.ReadAllText(path);
                File.Delete(path);
                return Parse(content);
            }
            catch (Exception e) when (IsFileError(e))
            {
                return null;
            }
        }

        /// <summary>Message from a file's content: sender, server time, client message id, then the text (newlines included).</summary>
        private NIMTextMessage Parse(string content)
        {
            string[] parts = content.Split(new[] { '\n' }, 4);
            ulong time;
            if (parts.Length != 4 || !ulong.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out time))
            {
                return null;
            }
            return new NIMTextMessage
            {
                SenderID = parts[0],
                ReceiverID = Account,
                SessionType = Session.NIMSessionType.kNIMSessionTypeP2P,
                ClientMsgID = parts[2],
                TimeStamp = time,
                TextContent = parts[3]
            };
        }

        /// <summary>Errors of the file system that mean "not now" or "not possible", not a bug.</summary>
        public static bool IsFileError(Exception e)
        {
            return e is IOException || e is UnauthorizedAccessException;
        }
    }
}
