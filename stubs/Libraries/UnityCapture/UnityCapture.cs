// Stand-in for the outside video-capture plug-in bellafen.UnityCapture.UnityCapture: the members
// its callers use, and the start and stop of a capture that its own controls do, which raise
// OnCaptureStart and OnCaptureStop (the handlers read OutputPath and Framerate). Nothing is captured.
using System;
using UnityEngine;

namespace bellafen.UnityCapture
{
	public class UnityCapture : MonoBehaviour
	{
		public event Action OnCaptureStart;

		public event Action OnCaptureStop;

		/// <summary>The path of the video being written.</summary>
		public string OutputPath { get; set; }

		public int Framerate { get; set; } = 30;

		public void StartCapture () { OnCaptureStart?.Invoke (); }

		public void StopCapture () { OnCaptureStop?.Invoke (); }
	}
}
