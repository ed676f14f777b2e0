/*
 * Runs a timer that reads the pages due for a search, first at start and then every twenty
 * minutes. For each page it queues one thread-pool work item per keyword, channel and playlist.
 * Each item carries the search term and its page to a WorkerSearcher method, which performs the
 * search. The pool limits are set before the timer starts, and Start must be called for any
 * searching to begin.
 */
using System.Data.SQLite;
using System.Threading;
using static AlneTia.FBJeetLib;

namespace AlneTia
{
    /// <summary>
    /// Class that manages all the searching tasks and creates threads where needed.
    /// </summary>
    public class Supervisor
    {
        private const int INTERVAL_CHECK_MINS = 20;
        /// <summary>
        /// Start passes this value as both the worker thread limit and the I/O completion thread
        /// limit of the pool.
        /// </summary>
        private const int THREAD_POOL_SIZE = 2;

        private Timer TaskTimer;// main timer that assigns the search tasks

        /// <summary>
        /// Starts this instance and initializes necessary objects.
        /// </summary>
        public void Start()
        {
            // init timers first
            ThreadPool.SetMaxThreads(THREAD_POOL_SIZE,THREAD_POOL_SIZE); // initialize thread count
            // A due time of 0 fires the first run at once, and the period is 20 * 60 * 1000 =
            // 1,200,000 ms. Storing the timer in a field keeps it referenced, so it is not
            // collected while the Supervisor is alive.
            TaskTimer = new Timer(AssignAllTasks, null, 0, (INTERVAL_CHECK_MINS * 60 * 1000)); //begin right away and then run every set_interval
        }

        /// <summary>
        /// Assigns all youtube tasks.
        /// </summary>
        /// <param name="nothing">The nothing.</param>
        private void AssignAllTasks(object nothing)
        {
            // Each pass reads the page list again, and the callback only queues work before
            // returning. Items from one tick may therefore still be waiting when the next tick
            // queues the same searches again.
            AssignYouTubeSearch();
            AssignYouTubeChannelVideoSearch();
            AssignYouTubePlayListVideoSearch();
        }

        /// <summary>
        /// Assigns the you tube search.
        /// </summary>
        private void AssignYouTubeSearch()
        {


            foreach (Page objPage in VideoDB.GetPagesToSearchYoutube())
            {
                foreach (string keyword in VideoDB.GetPageKeywords(objPage.PageID))
                {
           
                    // The worker receives this array as its state object, with the keyword first
                    // and the page second. A page with three keywords queues three items.
                    object[] args = new object[] { keyword, objPage };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchYoutube), args);
                    
                }

            }

        }

        private void AssignYouTubeChannelVideoSearch()
        {
            foreach (Page objPage in VideoDB.GetPagesToSearchYoutube())
            {
                foreach (string Channel in VideoDB.GetPageChannels(objPage.PageID))
                {
                    
                    // Uses the same argument layout as the keyword search, with the channel in
                    // first place.
                    object[] args = new object[] { Channel, objPage };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchChannel), args);
                }
            }

        }

        private void AssignYouTubePlayListVideoSearch()
        {
            foreach (Page objPage in VideoDB.GetPagesToSearchYoutube())
            {
                foreach (string PlayList in VideoDB.GetPagePlayList(objPage.PageID))
                {

                    // Uses the same layout again, with the playlist first and the page second.
                    object[] args = new object[] { PlayList, objPage };
                    ThreadPool.QueueUserWorkItem(new WaitCallback(WorkerSearcher.SearchPlaylist), args);
                }
            }

        }

    }
}
