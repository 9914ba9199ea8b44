// Stand-in for the outside video-capture plug-in bellafen.UnityCapture.UnityCapture: the members
// its callers use. Nothing is captured here; the events are raised only by the real plug-in.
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
	}
}
