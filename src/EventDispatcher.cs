/*
 * Keeps one dispatcher that maps each EventIndex to a list of handlers and calls them in
 * registration order when an event is sent. While a dispatch is running, adding or removing
 * handlers is refused with a warning, because that list is being enumerated.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventDispatcher : MonoBehaviour
{
	public delegate void EventHandler(EventIndex __ei, object __param);
	private static EventDispatcher _Instance;
	private bool _lockAddAndRemove;
	private Dictionary<EventIndex, List<EventHandler>> _handlerMap = new Dictionary<EventIndex, List<EventHandler>>();
	
	public static EventDispatcher Instance
	{
		get
		{
			if(_Instance == null)
			{
				// Created on first access through Support.CreateObject; later accesses reuse the
				// same instance.
				_Instance = Support.CreateObject<EventDispatcher>();
			}
			
			return _Instance;
		}
	}
	
	public void AddHandler(EventIndex __ei, EventHandler __handler)
	{
		if(_lockAddAndRemove)
		{
			Debug.LogWarning("Cannot add handler while dispatching messages");
			return;
		}
	
		List<EventHandler> list;
		
		if(!_handlerMap.TryGetValue(__ei, out list))
		{
			list = new List<EventHandler>();
			_handlerMap.Add(__ei, list);
		}
		
		// Duplicates are allowed, so a handler added twice is called twice. Each RemoveHandler
		// call removes one occurrence.
		list.Add(__handler);
	}
	
	public void RemoveHandler(EventIndex __ei, EventHandler __handler)
	{
		if(_lockAddAndRemove)
		{
			Debug.LogWarning("Cannot remove handler while dispatching messages");
			return;
		}
		
		List<EventHandler> list;
		
		if(_handlerMap.TryGetValue(__ei, out list))
		{
			list.Remove(__handler);
		}
	}
	
	public void SendEvent(EventIndex __ei, object __param)
	{
		// An event sent from a handler leaves the outer dispatch locked, and a handler that throws
		// still releases the lock.
		bool wasLocked = _lockAddAndRemove;
		_lockAddAndRemove = true;
		
		List<EventHandler> list;
		
		try
		{
			if(_handlerMap.TryGetValue(__ei, out list))
			{
				foreach(EventHandler __handler in list)
				{
					__handler(__ei, __param);
				}
			}
		}
		finally
		{
			_lockAddAndRemove = wasLocked;
		}
	}
}
