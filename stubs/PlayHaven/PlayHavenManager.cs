// Stand-in for the PlayHaven SDK (not in the repo): the scene's PlayHaven manager, which has no content to show, so
// every content request is answered with OnErrorContentRequest; notifications do nothing.
// Every answer is raised at once, inside the call that asks for it.
// Stand-in setting for tests (restore it after the test):
//   PlayHavenManager.StandInHasContent - true: a content request raises OnWillDisplayContent and then
//                                        OnDismissContent(request id, DismissType.Closed) (default false: no content).
using System;
using UnityEngine;

namespace PlayHaven
{
    /// <summary>How a shown content unit was dismissed.</summary>
    public enum DismissType
    {
        Closed = 0,
    }

    /// <summary>Why a content request failed.</summary>
    public class Error
    {
        public string description;

        public Error(string description)
        {
            this.description = description;
        }
    }

    /// <summary>The PlayHaven component of the scene: content requests (interstitials) and notifications.</summary>
    public class PlayHavenManager : MonoBehaviour
    {
        /// <summary>Stand-in setting: true makes every content request show (and at once dismiss) content.</summary>
        public static bool StandInHasContent = false;

        private static PlayHavenManager s_instance;
        private static int s_next_request_id = 1;

        /// <summary>The scene's PlayHaven manager, or null when the scene has none.</summary>
        public static PlayHavenManager instance
        {
            get
            {
                if (!s_instance)
                {
                    s_instance = FindObjectOfType<PlayHavenManager>();
                }
                return s_instance;
            }
        }

        public event Action<int> OnWillDisplayContent;
        public event Action<int, DismissType> OnDismissContent;
        public event Action<int> OnSuccessCancelRequest;
        public event Action<int, Error> OnErrorContentRequest;

        private void Awake()
        {
            s_instance = this;
        }

        /// <summary>Requests the content of a placement and returns the request id. No content: raises
        /// OnErrorContentRequest (see StandInHasContent).</summary>
        public int ContentRequest(string placement)
        {
            int request_id = s_next_request_id++;
            if (StandInHasContent)
            {
                OnWillDisplayContent?.Invoke(request_id);
                OnDismissContent?.Invoke(request_id, DismissType.Closed);
            }
            else
            {
                OnErrorContentRequest?.Invoke(request_id, new Error("no content to show for placement " + placement));
            }
            return request_id;
        }

        /// <summary>Opens the notification badge request: does nothing here.</summary>
        public void OpenNotification()
        {
        }
    }
}
