using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// 保证应用只运行一个实例（每个用户会话一个）。
    /// 第一个实例持有命名互斥体并监听命名管道；之后启动的实例把自己的命令行参数发给第一个实例后退出，
    /// 第一个实例在界面线程上调用 ISingleInstanceApp.SignalExternalCommandLineArgs 处理这些参数。
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Milliseconds a later instance waits to connect to the first instance's pipe before it
        /// logs and gives up.
        /// </summary>
        private const int ConnectTimeout = 3000;

        private static Mutex singleInstanceMutex;
        private static NamedPipeServerStream pipeServer;
        private static string pipeName;
        private static volatile bool listening;
        private static readonly object listeningLock = new object();

        #region Public methods

        /// <summary>
        /// 本进程是第一个实例时返回 true 并开始接收后来实例的参数；否则把本进程的参数发给第一个实例并返回 false
        /// </summary>
        /// <param name="uniqueName">应用的唯一名称</param>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            // Name, user and session keep instances of different users or sessions apart, e.g.
            // "MyApp_user1_2"; the pipe uses the same name.
            string identifier = uniqueName + "_" + Environment.UserName + "_" + Process.GetCurrentProcess().SessionId;
            pipeName = identifier;

            bool firstInstance;
            // The Local\ prefix scopes the mutex to the session; initiallyOwned true keeps it
            // owned by this thread until Cleanup releases it.
            singleInstanceMutex = new Mutex(true, @"Local\" + identifier, out firstInstance);
            if (firstInstance)
            {
                // Set before the first wait, because the callback stops listening as soon as it
                // sees false.
                listening = true;
                WaitForNextInstance();
            }
            else
            {
                // Not the owner: dispose now so Cleanup never releases a mutex this process does
                // not hold.
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
                // The full command line is sent, including the executable path at index 0.
                SendArgumentsToFirstInstance(Environment.GetCommandLineArgs());
            }

            return firstInstance;
        }

        /// <summary>
        /// 停止接收参数并释放互斥体（应用退出时在调用 InitializeAsFirstInstance 的线程上调用）
        /// </summary>
        public static void Cleanup()
        {
            NamedPipeServerStream server;
            // Clear the flag and take the server under the lock so the callback cannot create a
            // new server after this point.
            lock (listeningLock)
            {
                listening = false;
                server = pipeServer;
                pipeServer = null;
            }
            if (server != null)
            {
                server.Dispose();
            }

            if (singleInstanceMutex != null)
            {
                // ReleaseMutex must run on the thread that took the mutex, hence the
                // calling-thread rule in the summary.
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Dispose();
                singleInstanceMutex = null;
            }
        }
        #endregion

        #region First instance: receive arguments

        private static void WaitForNextInstance()
        {
            try
            {
                // One server instance at a time, inbound only; a fresh server is created after
                // each client.
                pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                pipeServer.BeginWaitForConnection(OnNextInstanceConnected, pipeServer);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "failed to listen for other instances.");
            }
        }

        private static void OnNextInstanceConnected(IAsyncResult result)
        {
            NamedPipeServerStream server = (NamedPipeServerStream)result.AsyncState;
            List<string> args = new List<string>();
            try
            {
                // Throws once Cleanup has disposed the server; the catch stays silent then because
                // listening is already false.
                server.EndWaitForConnection(result);

                using (StreamReader reader = new StreamReader(server, Encoding.UTF8))
                {
                    string line;
                    // Reads one argument per line until the client closes its end.
                    while ((line = reader.ReadLine()) != null)
                    {
                        args.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                // 应用退出时 Cleanup 关闭管道，等待连接随之中止
                if (listening)
                {
                    logger.Error(ex, "failed to receive the arguments of another instance.");
                }
            }
            finally
            {
                // Each server serves exactly one client and is always disposed here.
                server.Dispose();
            }

            // Relisten inside the lock, so Cleanup either disposes the new server or prevents it
            // from being created.
            lock (listeningLock)
            {
                if (!listening)
                {
                    return;
                }

                WaitForNextInstance();
            }

            Application application = Application.Current;
            // An empty argument list is not passed on; the call itself runs later on the UI
            // thread.
            if (application != null && args.Count > 0)
            {
                application.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ((TApplication)application).SignalExternalCommandLineArgs(args);
                }));
            }
        }
        #endregion

        #region Later instance: send arguments

        private static void SendArgumentsToFirstInstance(IList<string> args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeout);

                    // Matches the UTF-8 reader on the other side; an argument containing a newline
                    // arrives as two arguments.
                    using (StreamWriter writer = new StreamWriter(client, new UTF8Encoding(false)))
                    {
                        foreach (string arg in args)
                        {
                            writer.WriteLine(arg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "failed to send the arguments to the first instance.");
            }
        }
        #endregion
    }
}
