/*
 * Ties sound logging to a UnityCapture component: when a capture starts, it records a .soundLog
 * next to the capture output at the capture frame rate, and stops recording when the capture
 * stops.
 */
using UnityEngine;
using System.IO;

namespace bellafen.UnityCapture {
	[RequireComponent(typeof(UnityCapture))]
	public class UnityCaptureSoundLog : SoundLog {

		UnityCapture capture;

		void OnEnable() {
			capture = GetComponent<UnityCapture>();
			capture.OnCaptureStart += OnCaptureStart;
			capture.OnCaptureStop += OnCaptureStop;
		}

		void OnDisable() {
			capture.OnCaptureStart -= OnCaptureStart;
			capture.OnCaptureStop -= OnCaptureStop;
		}

		void OnCaptureStart() {
			var outputPath = capture.OutputPath;
			var dir = Path.GetDirectoryName(outputPath);
			var name = Path.GetFileNameWithoutExtension(outputPath);
			StartRecording(Path.Combine(dir, name + ".soundLog"), capture.Framerate);
		}

		void OnCaptureStop() {
			StopRecording();
		}
	}
}
