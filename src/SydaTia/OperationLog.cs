/*
 * Queues operation events in memory and posts them one at a time to the saveEventLog endpoint from
 * a background thread. LogAsync fills each event with the user, OS version, app name and version,
 * and appends it under a mutex; the first call starts the worker thread. The worker takes the
 * oldest entry and releases the mutex before posting, so callers never wait on the network. When
 * the queue is empty it sleeps for a second.
 */
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Service;
using SydaTia.Models.Response;
using NLog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Resources;
using Newtonsoft.Json;

namespace SydaTia
{
    class OperationLog
    {
        /// <summary>
        /// Guards eventLogs, which the callers and the worker thread share.
        /// </summary>
        private static Mutex mutex = new Mutex();
        private static List<SaveEventLogModel> eventLogs = new List<SaveEventLogModel>();
        private static Thread logThread = null;

        public static void LogAsync(string eventType, string eventDetail)
        {
            if (logThread == null)
            {
                // A background thread does not keep the process alive at exit.
                logThread = new Thread(PostLogThread) { IsBackground = true };
                logThread.Start();
            }

            SaveEventLogModel log = new SaveEventLogModel(App.UserName,App.Password);
            log.Device = "Windows";
            log.System = Environment.OSVersion.Version.ToString();
            log.AppName = "BVPro";
            log.AppVersion = Config.Version;
            log.EventType = eventType;
            log.EventDetail = eventDetail;
            mutex.WaitOne();
            eventLogs.Add(log);
            mutex.ReleaseMutex();
           
        }

        public static void LogIMAsync(string eventType, List<string> relatedUsers)
        {
            try
            {
                IMLogModel imLogModel = new IMLogModel();
                imLogModel.CalledUsers = new List<string>();
                // Replaces the list created just above, so the caller's list is what gets
                // serialized.
                imLogModel.CalledUsers = relatedUsers;
                string eventDetail = JsonConvert.SerializeObject(imLogModel,
                    new JsonSerializerSettings()
                    {
                        Formatting = Newtonsoft.Json.Formatting.None,
                        TypeNameHandling = TypeNameHandling.None
                    });
                // The serialized user list becomes the event detail; any failure is logged rather
                // than thrown.
                LogAsync(eventType, eventDetail);
            }
            catch(Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e);
            }
        }

        static void PostLogThread()
        {
            while(true)
            {
                mutex.WaitOne();
                if (eventLogs.Count > 0)
                {
                    var log = eventLogs[0];
                    // Oldest entry first, so events are posted in the order they were logged.
                    eventLogs.RemoveAt(0);
                    mutex.ReleaseMutex();
                    try
                    {
                        using (BaseService<SimpleResult> service = new BaseService<SimpleResult>("appapi/saveEventLog"))
                        {
                            //后台不管是否成功请求要求前端不返回异常
                            service.PostData(log);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed post is logged and the entry is dropped, not put back in the
                        // queue.
                        LogManager.GetCurrentClassLogger().Error(e);
                    }
                }
                else
                {
                    mutex.ReleaseMutex();
                    // While idle, checks the queue once per second.
                    Thread.Sleep(1000);
                }
            }
        }


    }
}
