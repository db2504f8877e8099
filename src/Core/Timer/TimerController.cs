/*
 * Keeps a set of timers looked up by name, with start, stop and query methods that do nothing, or
 * return false or zero, when the name is unknown. Update must be called each frame to advance the
 * running timers. The query methods read each Timer's Enabled, Finished and NeverStarted flags.
 * CheckTimerState and CheckTimer both set Finished when they report true, so a call to one changes
 * what the other returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Vellalia.Core.Interfaces;

namespace Vellalia.Core.Timer
{
    class TimerController : ITimerController
    {
        private Dictionary<string, Timer> items;

        List<Timer> updateList = new List<Timer>();


        public TimerController()
        {
            items = new Dictionary<string,Timer>();
        }

        #region AddTimer/RemoveTimer methods
        /// <summary>
        /// If the name already exists, the existing Timer and its running state are kept and only
        /// its duration is replaced.
        /// </summary>
        public void AddTimer(string name, TimeSpan duration)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
            {
                o.duration = duration;
                return;
            }

            o = new Timer(name, duration);
            items.Add(o.Name, o);
        }

        public void RemoveTimer(string name)
        {
            items.Remove(name);
        }
        #endregion

        #region Timer start methods
        public void StartTimer(string name)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                if (!o.Enabled)
                    o.Start();
        }

        /// <summary>
        /// The new duration is applied only when the timer is not running; a running timer keeps
        /// both its duration and its progress.
        /// </summary>
        public void StartTimer(string name, TimeSpan time)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                if (!o.Enabled)
                {
                    o.duration = time;
                    o.Start();
                }
        }
        #endregion


        #region Timer misc methods
        public void StopTimer(string name)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                if (o.Enabled)
                    o.Stop();
        }

        /// <summary>
        /// Reports a completed run only once: it returns true only when the timer has stopped after
        /// being started and is not yet marked Finished, then marks it so that a second call
        /// returns false.
        /// </summary>
        public bool CheckTimerState(string name)
        {
            Timer o = null;
            bool result = false;
            if (items.TryGetValue(name, out o))
            {
                result = !o.Enabled && !o.Finished && !o.NeverStarted;
                if (result) o.Finished = true;
            }
            return result;
        }

        public void ResetTimerState(string name)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                o.ResetState();
        }

        public void SetTimerState(string name)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                o.SetState();
        }


        /// <summary>
        /// Returns true for any stopped timer, including one that was never started, and marks it
        /// Finished, so a later CheckTimerState call on it returns false.
        /// </summary>
        public bool CheckTimer(string name)
        {
            Timer o = null;
            bool result = false;
            if (items.TryGetValue(name, out o))
            {
                result = !o.Enabled;
                if (result) o.Finished = true;
            }
            return result;
        }

        public void Update(GameTime gameTime)
        {
            if (items.Count > 0)
            {
                // Running timers are collected before any Update call, so the set advanced this
                // frame is fixed before any of them runs; the list is cleared and reused rather
                // than allocated again each frame.
                updateList.Clear();
                Timer o;
                foreach (var e in items)
                {
                    o = e.Value;
                    if (o.Enabled)
                        updateList.Add(o);
                }

                foreach (Timer item in updateList)
                    item.Update(gameTime);
            }
        }
        #endregion


        #region TimerTimeLeft method
        /// <summary>
        /// Returns zero both for unknown names and for timers that are not running.
        /// </summary>
        public TimeSpan TimerTimeLeft(string name)
        {
            Timer o = null;
            if (items.TryGetValue(name, out o))
                if (o.Enabled)
                    return o.TimeLeft;

            return TimeSpan.Zero;
        }
        #endregion
    }
}
