/*
 * Pulls registered collectables straight toward the player each physics step and collects them
 * once they are close. Attract adds items to a list without duplicates. FixedUpdate drops
 * destroyed entries, counts the duration down, moves each item and calls Collected within
 * collectRadius. When the duration runs out without infinity mode, the radius and duration go to
 * zero. Items already in the list keep being pulled. With no player present, the list is simply
 * emptied.
 */
using UnityEngine;
using System.Collections.Generic;

public class KFuncMagnet : KFunc
{
	public static KFuncMagnet Instance;
	
	public float collectRadius = 1f;
	public float attractSpeed = 40f;
	
	/// <summary>
	/// Only stored here: grown by AddAttractRadius, zeroed on expiry or reset, and read by other
	/// code through attractRadius.
	/// </summary>
	private float _attractRadius;
	private List<KItemCollectable> _collectObjects = new List<KItemCollectable>();
	
	public float attractRadius {
		get {
			return _attractRadius;
		}
		set {
			_attractRadius = value;
		} 
	}
	
	public float attractDuration {
		get {
			return _attractDuration;
		}
		set {
			_attractDuration = value;
		} 
	}
	
	public bool enableInfinityTime {
		get { 
			return _enableInfinityTime; 
		}
		set {
			_enableInfinityTime = value; 
		}
	}
	
	private float _attractDuration;
	private bool _enableInfinityTime;
	
	public void AddAttractRadius(float radius)
	{
		_attractRadius += radius;
	}
	
	public void AddAttractDuration(float durationIncrease)
	{
		_attractDuration += durationIncrease;
	}
	
	public void RemoveObjectFromAbsorbArray(KItemCollectable objectToRemove)
	{
		if(_collectObjects.Contains(objectToRemove))
		{
			_collectObjects.Remove(objectToRemove);
		}
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start ()
	{	
		
	}

	void Update()
	{
		
	}

	void FixedUpdate()
	{
		int index = 0;
		while(index < _collectObjects.Count)
		{
			
			// Destroyed Unity objects compare equal to null, so entries destroyed elsewhere are
			// pruned before their transforms are read.
			if(_collectObjects[index] == null)
			{
				_collectObjects.RemoveAt(index);
			}
			else {
				index++;
			}
		}
		
		if(KPlayer.Instance)
		{
			// The countdown runs even in infinity mode, where it is not clamped and can go below
			// zero.
			_attractDuration -= Time.deltaTime;
			if(_attractDuration <= 0.0f && !enableInfinityTime)
			{
				_attractDuration = 0.0f;
				_attractRadius = 0.0f;
			}
			
			Vector3 playerPosition = KPlayer.Instance.PlayerPosition;
			
			int ldx = 0;
			while(ldx < _collectObjects.Count) 
			{
				Transform itemTransform = _collectObjects[ldx].transform;
				
				Vector3 vectorToPlayer = playerPosition - itemTransform.position;
				float distance = vectorToPlayer.magnitude;
				
				if(distance < collectRadius)
				{
					_collectObjects[ldx].Collected();
					// Removing without advancing ldx leaves the index on the next item.
					_collectObjects.RemoveAt(ldx);
				}
				else {
					// Dividing by distance normalizes the vector. Distance is at least
					// collectRadius here. Example: at speed 40.05 and a 0.02 s step, an item moves
					// about 0.8 units.
					Vector3 directionToPlayer = vectorToPlayer * (1.0f/distance);
					
					float speed = attractSpeed + 0.05f;
					itemTransform.position += (directionToPlayer * (speed * Time.deltaTime));
					
					ldx++;
				}
			}
		}
		else {
			_collectObjects.Clear();
		}
	}
	
	public void Attract(KItemCollectable collection)
	{
		if(!_collectObjects.Contains(collection))
		{
			_collectObjects.Add(collection);
		}
	}
	
	/// <summary>
	/// Empties the list without calling Collected on pending items.
	/// </summary>
	public void ResetMagnetFunc()
	{
		_collectObjects.Clear();
		_attractDuration = 0.0f;
		_attractRadius = 0.0f;
	}
	
}
