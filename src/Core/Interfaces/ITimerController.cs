/*
 * Contract for timers kept by name: each is added with a duration, then started, stopped, checked
 * and reset by that name, and Update moves them forward each frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace Vellalia.Core.Interfaces
{
	public interface ITimerController
	{
		void AddTimer(string name, TimeSpan duration);
		void RemoveTimer(string name);
		void StartTimer(string name);
		void StartTimer(string name, TimeSpan time);
		void StopTimer(string name);
		bool CheckTimerState(string name);
		void ResetTimerState(string name);
		void SetTimerState(string name);
		bool CheckTimer(string name);
		void Update(GameTime gameTime);
		TimeSpan TimerTimeLeft(string name);
	}
}
