/*
 * Fetches a page's text with an HTTP GET that runs as a coroutine. The body goes to a callback, or
 * null does when the request ends in a connection or protocol error.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Core
{
    public class PageLoader
    {
        public void LoadPageContent(string url, Action<string> onPageContent)
        {
            // With no callback, the request is never started, because its result would have
            // nowhere to go.
            if (onPageContent == null) return;

            Routine.Play("LoadPageContent", SendRequestCoroutine(url, onPageContent));
        }
        
        /// <summary>
        /// The using statement disposes the request when the coroutine ends, which is after the
        /// callback has run.
        /// </summary>
        private IEnumerator SendRequestCoroutine(string url, Action<string> onPageContent)
        {
            using UnityWebRequest request = UnityWebRequest.Get(url);
            
            yield return request.SendWebRequest();
            
            if (request.result == UnityWebRequest.Result.ConnectionError
                || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogWarning("Error fetching game page: " + request.error);
                // Passing null tells the caller that the fetch failed, as opposed to returning an
                // empty page.
                onPageContent(null);
            }
            else
            {
                onPageContent(request.downloadHandler.text);
            }
        }
    }
}
