using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pooled objects are created up front and kept inactive. An inactive object counts as free.
/// </summary>
public class LSPool : MonoBehaviour
{

	static public LSPool instance;

	[Header("VFX Pool")]
	public Transform[] poolItems;
	public int[] poolLength;

	[Header("Audio Pool")]
	public Transform audioSourcePrefab;
	public AudioClip[] audioPoolItems;
	public int[] audioPoolLength;

	// The pool
	Dictionary<Transform, Transform[]> pool; //VFX
	Dictionary<AudioClip, AudioSource[]> audioPool; //Audio

	void Awake()
	{
		if (instance != null) {
			Destroy (this.gameObject);
			return;
		}
		instance = this;

		// Create the pool and instantiate the pool objects.
		if (poolItems.Length > 0) {
			pool = new Dictionary<Transform, Transform[]> ();

			for (int i=0; i<poolItems.Length; i++) {
				// poolLength is read by the same index as poolItems, so it needs at least as many
				// entries.
				Transform[] _poolItem = new Transform[poolLength [i]];

				for (int q=0; q < poolLength[i]; q++) {
					var obj = Instantiate (poolItems[i], Vector3.zero, Quaternion.identity);
					obj.gameObject.SetActive (false);
                    obj.parent = transform;
					_poolItem [q] = obj;
				}

				// A prefab listed twice makes Add throw. The same applies to clips in
				// audioPoolItems.
				pool.Add (poolItems [i], _poolItem);
			}
		}

		if (audioPoolItems.Length > 0) {
			audioPool = new Dictionary<AudioClip, AudioSource[]> ();

			for (int i=0; i<audioPoolItems.Length; i++) {
				AudioSource[] _poolItem = new AudioSource[audioPoolLength [i]];

		
				for (int q=0; q < audioPoolLength[i]; q++) {
					// audioSourcePrefab must carry an AudioSource.
					AudioSource obj = Instantiate (audioSourcePrefab, Vector3.zero, Quaternion.identity).GetComponent<AudioSource>();
				
					obj.clip = audioPoolItems [i];
					obj.gameObject.SetActive (false);
					obj.transform.parent = transform;
					_poolItem [q] = obj;
				}

				audioPool.Add (audioPoolItems [i], _poolItem);
			}
		}
	}

	// Spawn an object from our pool
	public Transform Spawn (Transform obj, Vector3 pos, Quaternion rot, Transform parent)
	{
		if (pool != null && pool.ContainsKey (obj)) {
		for (int i=0; i<pool[obj].Length; i++) {
			// The first inactive copy is reused.
			if (!pool[obj][i].gameObject.activeSelf) {
				// Set the parent, position, and rotation.
				Transform spawnedObj = pool[obj][i];
				spawnedObj.parent = parent;
				spawnedObj.position = pos;
				spawnedObj.rotation = rot;
				// Set it to active.
				spawnedObj.gameObject.SetActive (true);
				// If the poolObject contains the function OnSpawned, call it.

				// Return the Spawned Transform so we can modify it again if we need to.
				spawnedObj.BroadcastMessage ("OnSpawned", SendMessageOptions.DontRequireReceiver);
				return spawnedObj;
			}
		}
		}

		// This copy is not added to the pool array, so Spawn never reuses it, even after Despawn.
		Debug.LogError (obj.name + " !!!!Item not found or not enough of the item, trying to Instantiate");

		Transform acObj = Instantiate (obj, pos, rot);
        if ( acObj != null) 
		{
			acObj.parent = parent;
			acObj.gameObject.SetActive ( true );
			acObj.BroadcastMessage ("OnSpawned", SendMessageOptions.DontRequireReceiver);

			return acObj;
		} else 
		{
			Debug.LogError("Error No Prefab presented");
			return null;
		}
	}

	public Transform Spawn (Transform obj, Transform parent)
	{
		if (pool != null && pool.ContainsKey (obj)) {
		for (int i=0; i<pool[obj].Length; i++) {
			if (!pool[obj][i].gameObject.activeSelf) {
				// Set the parent, position, and rotation.
				Transform spawnedObj = pool[obj][i];

                // With false, the old local values are kept. They are reset just below.
                spawnedObj.SetParent(parent, false);
				spawnedObj.localPosition = Vector3.zero;
				spawnedObj.localRotation = Quaternion.identity;
				//for some weird reason, prefab's scale morphs when being spawned as child
				spawnedObj.localScale = Vector3.one;
				// Set it to active.
				spawnedObj.gameObject.SetActive (true);
				// If the poolObject contains the function OnSpawned, call it.

				// Return the Spawned Transform so we can modify it again if we need to.
				spawnedObj.BroadcastMessage ("OnSpawned", SendMessageOptions.DontRequireReceiver);
				return spawnedObj;
			}
		}
		}

		Debug.LogError (obj.name + " !!!!Item not found or not enough of the item, trying to Instantiate");

		// The fallback copy takes the parent's world position and rotation.
		Transform acObj = Instantiate (obj, parent.position, parent.rotation);

		if (acObj != null) {
			acObj.parent = parent;
			acObj.gameObject.SetActive (true);
            acObj.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);

            return acObj;
		} else {
			Debug.LogError ("Error No Prefab presented");
			return null;
		}
	}

	public AudioSource SpawnAudio (AudioClip clip, Vector3 pos, Transform parent, float pitch = 1)
	{
		// A clip that was never pooled throws here. When every source is busy, this returns null
		// instead of creating one.
		for (int i=0; i<audioPool[clip].Length; i++) {
			if (!audioPool[clip][i].gameObject.activeSelf) {
				// Set the parent, position, and rotation.
				AudioSource spawnedObj = audioPool[clip][i];
				spawnedObj.transform.parent = parent;
				spawnedObj.transform.position = pos;
                spawnedObj.pitch = pitch;
				
				spawnedObj.gameObject.SetActive(true);

				spawnedObj.BroadcastMessage ("OnSpawned", SendMessageOptions.DontRequireReceiver);
				return spawnedObj;
			}
		}
		return null;
	}

	// Despawn an object and return it to the pool.
	public void Despawn (Transform obj)
	{
		// The broadcast must happen before deactivation, or inactive receivers would not get it.
		obj.BroadcastMessage ("OnDespawned", SendMessageOptions.DontRequireReceiver);
		// Set the object to inactive so we can used it later when needed.
		obj.gameObject.SetActive (false);
		// Make the pool the parent, for hierarchy sake.
		obj.parent = transform;
	}
}
