using Sfs2X.Entities.Data;
using System;
using UnityEngine;

namespace RALNEREX.SFS2X.Network
{
    /// <summary>
    /// This class hold the information to make a request to server.     
    /// </summary>
    public sealed class SGSFRequestUnit
    {
        /// <summary>
        /// Copied from the request at construction, so it does not follow later changes to the
        /// request.
        /// </summary>
        public string Id { get; private set; }
        
        /// <summary>
        /// The request
        /// </summary>
        public ISGSFRequest Request { get; private set; }

        /// <summary>
        /// The seconds before time out
        /// </summary>
        public int TimeOut { get; private set; }

        /// <summary>
        /// The seconds have passed since the state is set to Requesting
        /// </summary>
        private float TimeElapsed { get; set; }

        /// <summary>
        /// Indicates this request is timeout or not
        /// </summary>
        public bool IsTimeOut { get { return TimeElapsed >= TimeOut; } }

        /// <summary>
        /// The state of this request
        /// </summary>
        public State StateStatus { get; private set; }

        /// <summary>
        /// The request's callback
        /// </summary>
        public Action<ISFSObject,SGSFRequestUnit> Callback { get; private set; }

        /// <summary>
        /// Timeout is in seconds of accumulated delta, 15 by default.
        /// </summary>
        public SGSFRequestUnit(ISGSFRequest request, Action<ISFSObject, SGSFRequestUnit> callback = null, int requestTimeOut = 15)
        {
            if (request == null)
            {
                // A unit without a request is rejected, so Request is never null afterwards.
                throw new NullReferenceException("SGSFRequestUnit request cannot be null!");
            }

            // TimeElapsed starts at 0, so a timeout of 0 or less reports IsTimeOut immediately.
            TimeOut = requestTimeOut;

            Request = request;
            Id = request.GetRequestId();
            StateStatus = State.Requesting;

            Callback = callback;
        }

        public enum State
        {
            None,
            Requesting,
            Completed,
            Timeout
        }

        /// <summary>
        /// Tells this request is completed
        /// </summary>
        public void OnCompleted(ISFSObject data)
        {
            // Only a repeat completion is ignored; a unit that already timed out can still
            // complete and run the callback again with data.
            if (StateStatus == State.Completed)
                return;

            StateStatus = State.Completed;
            
            if (Callback != null)
            {
                // Exceptions from the callback are not caught here and reach the caller.
                Callback(data, this);
            }
        }        

        /// <summary>
        /// Tells this call is time-out
        /// </summary>
        public void OnTimeout()
        {
            // Only a repeat timeout is ignored; a completed unit can still be timed out.
            if (StateStatus == State.Timeout)
                return;

            StateStatus = State.Timeout;

            if (Callback != null)
            {
                try
                {
                    // Null data is how the callback tells a timeout from a reply; its exceptions
                    // are logged and swallowed.
                    Callback(null, this);
                }
                catch (Exception e)
                {
                    if (Request != null)
                    {
                        Debug.LogErrorFormat("OnTimeout: Id={0}, Type={1}", Request.GetRequestId(), Request.GetRequestType());
                    }
                    else
                    {
                        Debug.LogErrorFormat("OnTimeout: Request is null {0}", Id);
                    }
                    Debug.LogException(e);
                }


            }              
        }

        /// <summary>
        /// Change the state to Requesting and increase the TimeElapsed
        /// </summary>
        public void Requesting(float delta)
        {
            // A completed unit stops accumulating time; a timed-out one returns to Requesting and
            // keeps counting, so IsTimeOut stays true.
            if (StateStatus == State.Completed)
                return;

            if (StateStatus != State.Requesting)
            {
                StateStatus = State.Requesting;
            }
            TimeElapsed += delta;
        }
    }
}
