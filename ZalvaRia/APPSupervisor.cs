/*
 * Polls on a timer for pages due a post and queues one unposted video per page to a thread-pool
 * worker. Each time a video is queued, it stores the page's next and last update times without
 * waiting for the post to finish.
 */
using System;
using System.Threading;
using AlneTia;
using static AlneTia.FBJeetLib;

namespace ZalvaRia
{
    public class APPSupervisor
    {
        private Timer TaskTimer;
        private const int INTERVAL_CHECK_MINS = 5;

        private const int THREAD_POOL_SIZE = 1;

        public void Start()
        {
            // Asks for a cap of THREAD_POOL_SIZE worker and completion-port threads for the whole
            // process's pool.
            ThreadPool.SetMaxThreads(THREAD_POOL_SIZE, THREAD_POOL_SIZE);

            // The due time of 0 runs the first check at once, then every 30,000 ms (30 seconds).
            // The field keeps the timer referenced.
            TaskTimer = new Timer(new TimerCallback(AssignAllTasks), null, 0, 1000 * 30);
        }

        private void AssignAllTasks(Object nothing)
        {
            AssignPosting();
        }

        private void AssignPosting()
        {
            var lstPage = VideoDB.GetPagesToPostOn();

            foreach (Page p in lstPage)
            {
                var vid = VideoDB.GetUnpostedVid(p.PageID, true);

                // A page with no unposted video keeps its dates, so it is checked again on the
                // next tick.
                if (vid == null) continue;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerPoster.PostPage), vid);
                    // Example: PostGap 60 at 10:00 gives a next update of 11:00.
                    p.NextUpdateOn = DateTime.Now.AddMinutes(p.PostGap); //Set Next Update date befoe the video gets posted
                    VideoDB.ChangePageNextUpdateDate(p.PageID, p.NextUpdateOn);

                    p.LastUpdatedOn = DateTime.Now; 
                    VideoDB.ChangePageLastUpdateDate(p.PageID, p.LastUpdatedOn);
                }
            }
    }
}
