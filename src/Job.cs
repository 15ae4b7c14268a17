using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A queue of coroutines run on one MonoBehaviour, at most a given number at a time, in the order
/// they were added.
/// </summary>
public class Job
{
	private class Entry
	{
		public IEnumerator enumerator;
		public Action cancelAction;
		public bool canceled;
	}

	private MonoBehaviour mono;
	private int size;
	private bool started;
	private Queue<Entry> queue = new Queue<Entry>();
	private List<Entry> running = new List<Entry>();

	public Job(MonoBehaviour mono, int size)
	{
		this.mono = mono;
		this.size = size;
	}

	/// <summary>
	/// Queued and running coroutines together.
	/// </summary>
	public int Count
	{
		get { return queue.Count + running.Count; }
	}

	public void Start()
	{
		started = true;
		Dispatch();
	}

	public void Add(IEnumerator enumerator)
	{
		Add(enumerator, null);
	}

	public void Add(IEnumerator enumerator, Action cancelAction)
	{
		Entry entry = new Entry();
		entry.enumerator = enumerator;
		entry.cancelAction = cancelAction;
		queue.Enqueue(entry);
		Dispatch();
	}

	/// <summary>
	/// Drops every queued coroutine and stops the running ones at their next step; each one's
	/// cancel action runs once.
	/// </summary>
	public void Cancel()
	{
		List<Entry> canceled = new List<Entry>(queue);
		canceled.AddRange(running);
		queue.Clear();
		running.Clear();
		foreach (Entry entry in canceled) {
			entry.canceled = true;
			if (entry.cancelAction != null) {
				entry.cancelAction();
			}
		}
	}

	private void Dispatch()
	{
		while (started && running.Count < size && queue.Count > 0) {
			Entry entry = queue.Dequeue();
			running.Add(entry);
			mono.StartCoroutine(Run(entry));
		}
	}

	private IEnumerator Run(Entry entry)
	{
		while (!entry.canceled && entry.enumerator.MoveNext()) {
			yield return entry.enumerator.Current;
		}
		if (!entry.canceled) {
			running.Remove(entry);
			Dispatch();
		}
	}
}
