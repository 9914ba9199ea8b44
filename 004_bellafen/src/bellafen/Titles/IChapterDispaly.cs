/*
 * Contract for displaying a Chapter with shared state, stopping it, and signalling its start and
 * end.
 */
using System;
using UnityEngine;

namespace bellafen.Titles
{
	public interface IChapterDispaly
	{
		event EventHandler OnChapterStart;
		event EventHandler<ChapterEndEventargs> OnChapterEnd;
		string Identifier { get; }
		void Display(Chapter chapter, IDisplayState state);
		void Stop();
	}
}
