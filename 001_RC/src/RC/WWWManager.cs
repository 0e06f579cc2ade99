/*
 * Runs HTTP requests through a pool of reusable WWWPost components parented under one persistent
 * manager object. NewPOSTRequest turns form fields into WWWForm bytes, takes a completed post from
 * the pool or adds a new one, and starts it; callers then subscribe to the returned post's events.
 * A post waits in the active state until its Update finds fewer than COUNT_PARALLEL_SESSION
 * requests in flight across all posts, counted in the static SessionCounter. It then runs a
 * coroutine that retries failures and finally raises WWWResponse or WWWResponseWithError. After
 * either event the post clears its handlers, frees its slot, marks itself completed and
 * deactivates, which returns it to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using RC.UI;
using UnityEngine;

namespace RC
{
    public class WWWManager : MonoBehaviour
    {
        /// <summary>
        /// Shared by all posts: raised when a request starts and lowered when an attempt fails for
        /// retry or the request finishes, so it counts requests in flight.
        /// </summary>
        public static int SessionCounter = 0;
        public static readonly int COUNT_PARALLEL_SESSION = 5;

        private static WWWManager instanceCache;
        private List<WWWPost> poolOfPostObjects = new List<WWWPost>();

        private WWWManager() { }

        public static WWWManager Instance
        {
            // Uses a manager already in the scene if there is one; otherwise it creates one on a
            // new object kept across scene loads. Pool children live under whichever object this
            // is.
            get
            {
                if (instanceCache == null)
                {
                    instanceCache = FindObjectOfType<WWWManager>(); // Если установлен на сцене - то он есть

                    if (instanceCache == null)
                    {
                        var container = new GameObject("DD_WWWManager");
                        instanceCache = container.AddComponent<WWWManager>();
                        DontDestroyOnLoad(instanceCache);
                    }
                }

                return instanceCache;
            }
        }

        public WWWPost NewPOSTRequest(string url)
        {
            return NewPOSTRequest(url,
                new Dictionary<string, string>(), 
                new Dictionary<string, string>());
        }

        public WWWPost NewPOSTRequest(string url, Dictionary<string, string> post, Dictionary<string, string> specialData)
        {
            var form = new WWWForm();
            string tData = string.Empty;

            // Each pair becomes a form field; an empty dictionary adds none.
            foreach (KeyValuePair<string, string> post_arg in post)
            {
                form.AddField(post_arg.Key, post_arg.Value);
                tData += "Post data: key=" + post_arg.Key + "; value=" + post_arg.Value + ";\n";
            }
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("WWWManager.NewPOSTRequest : data: \n" + tData);
            
            byte[] rawData = form.data;
            return NewPOSTRequest(url, rawData, specialData);
        }

        public WWWPost NewPOSTRequest(string url, byte[] rawData, Dictionary<string, string> specialData)
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("WWWManager.NewPOSTRequest : starting: url " + url);

            var postObj = getVacantPostObj();

            postObj.StartRequest(url, rawData, specialData);

            return postObj;
        }

        /// <summary>
        /// Only completed posts are reused. A new post starts as none and stays unavailable until
        /// its first request finishes, so the pool grows to the peak number of overlapping
        /// requests.
        /// </summary>
        private WWWPost getVacantPostObj()
        {
            // Если есть свободный слот
            foreach (var poolPosObj in poolOfPostObjects)
            {
                if (poolPosObj.State != WWWPost.PostState.completed)
                    continue;
                
                return poolPosObj;
            }

            // Если нет свободных слотов

            // Создаем пустышку
            var newGOPost = new GameObject("www_Post");

            // Добавляем на неё компонент
            var newPostObj = newGOPost.AddComponent<WWWPost>();

            // Закрепляем
            newGOPost.transform.parent = gameObject.transform;

            poolOfPostObjects.Add(newPostObj);
            return newPostObj;
        }
    }

    public class WWWPost : MonoBehaviour
    {
        /// <summary>
        /// Lifecycle: none on creation, active once queued, inprogress while its coroutine runs,
        /// and completed when finished and free for reuse.
        /// </summary>
        public enum PostState
        {
            none,
            active,
            inprogress,
            completed
        }

        [SerializeField]
        public PostState State;

        public delegate void WWWPostDelegate(WWWPost post, WWW www, Dictionary<string, string> specialData);
        /// <summary>
        /// Starting with no-op handlers lets Invoke be called without null checks.
        /// </summary>
        public event WWWPostDelegate WWWResponse = (post, www, specialData) => { };
        public event WWWPostDelegate WWWResponseWithError = (post, www, specialData) => { };

        private readonly int MAX_COUNT_OF_TRY = 3;

        private string url = string.Empty;
        private byte[] rawData = new byte[0];
        private Dictionary<string, string> specialData = new Dictionary<string, string>();

        private int countOfTry = 0;

        private void Update()
        {
            // Checked every frame while the object is active; a queued post waits here until a
            // session slot is free.
            if (WWWManager.SessionCounter >= WWWManager.COUNT_PARALLEL_SESSION
                || State != PostState.active)
            {
                return;
            }
            WWWManager.SessionCounter += 1;
            State = PostState.inprogress;

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("WWPOST.Update : data <" + this.gameObject.name + "> generation complete, start coroutine; Try: "+ countOfTry);

            StartCoroutine(waitForRequest(url, rawData, specialData));
        }

        public void StartRequest(string url, byte[] rawData, Dictionary<string, string> specialData)
        {
            gameObject.name = "www_Post_" + url;

            this.url = url;
            this.rawData = rawData;
            this.specialData = specialData;
            countOfTry = 0;
            // The active state is what makes Update pick the request up, and reactivating the
            // object lets Update run again on a post that was deactivated after its last request.
            State = PostState.active;

            gameObject.SetActive(true);
        }

        private IEnumerator waitForRequest(string url, byte[] rawData, Dictionary<string, string> specialData)
        {
            yield return new WaitForEndOfFrame();

            WWW www;

            // An empty body sends the request without data, which WWW issues as GET; a non-empty
            // body is POSTed.
            if (rawData.Length <= 0)
            {
                www = new WWW(url);
                while (!www.isDone)
                {
                    yield return www;
                }
            }
            else
            {
                www = new WWW(url, rawData);
                while (!www.isDone)
                {
                    yield return www;
                }
            }
            

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("WWWPOST.waitForRequest : Request ERROR "+ www.error +" "+ www.url);

                // Allows up to three retries: countOfTry goes 0, 1, 2, 3, so a request is
                // attempted at most four times. A retry frees its slot and returns to active so
                // that Update queues it again.
                if (countOfTry < MAX_COUNT_OF_TRY)
                {
                    countOfTry += 1;
                    WWWManager.SessionCounter -= 1;
                    State = PostState.active;
                    yield break;
                }

                WWWResponseWithError.Invoke(this, www, specialData);
                // Drops both handlers so they are not carried into the next request that reuses
                // this pooled post.
                WWWResponse = (post, www1, specialData1) => { };
                WWWResponseWithError = (post, www1, specialData1) => { };
                WWWManager.SessionCounter -= 1;
                State = PostState.completed;

                gameObject.SetActive(false);
                yield break;
            }

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("WWWPOST.waitForRequest : Request data: " + www.text);
            
            WWWResponse.Invoke(this, www, specialData);
            WWWResponse = (post, www1, specialData1) => { };
            WWWResponseWithError = (post, www1, specialData1) => { };
            WWWManager.SessionCounter -= 1;
            countOfTry = 0;
            State = PostState.completed;

            // Deactivating stops Update until StartRequest reactivates the object.
            gameObject.SetActive(false);
        }
    }
}
