/*
 * Pools game objects in stacks held in a static cache keyed by resource path or prefab name.
 * instantiate either pops a pooled object and reactivates it with Unpool, or creates a new one
 * under Puppet.gameIstantiated and tags it with its key. Pool disables the object's colliders,
 * renderers and behaviours and pushes it onto its key's stack. It then parks the object under
 * Puppet.pooledGOs at a fixed far-off position. preload creates objects and pools them at once, so
 * later requests reuse them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Pooled : MonoBehaviour
{
	private Stack<GameObject> myStack;
	[SerializeField]
	private string poolPath;
	private bool pooled;
	private Behaviour[] behaviours;
	private Renderer[] renderers;
	private Collider[] colliders;
	private Rigidbody2D rig;

	static Dictionary<string, Stack<GameObject>> cache = new Dictionary<string, Stack<GameObject>>();

	void Awake()
	{
		this.behaviours = base.GetComponentsInChildren<Behaviour>();
		this.renderers = base.GetComponentsInChildren<Renderer>();
		this.colliders = base.GetComponentsInChildren<Collider>();
		this.rig = GetComponent<Rigidbody2D>();
	}

	public static void preload(string poolPath)
	{
		GameObject newgo = Instantiate(Resources.Load(poolPath)) as GameObject;
		Pooled pooled = newgo.GetComponent<Pooled>();
		if(!cache.ContainsKey(poolPath))
			cache[poolPath] = new Stack<GameObject>();
		pooled.poolPath = poolPath;
		pooled.Pool();
	}

	public static void preload(string name, int number, bool forcePreload = false)
	{
		// Because instantiate also adds the key to the cache, a later preload of that key does
		// nothing unless forced.
		if(cache.ContainsKey(name) && !forcePreload)
			return;
		while(number-->0)
			Pooled.preload(name);
	}

	public static GameObject instantiate(string poolPath, Vector3 pos, Stack<GameObject> items = null)
	{
		GameObject go = null;
		// A stack passed in replaces the cache lookup. New objects are created at pos, and when
		// the resource cannot be loaded the error is logged and null is returned.
		if (items == null)
		{
			if(cache.TryGetValue(poolPath, out items))
			{
				if (items.Count > 0)
					go = items.Pop();
			}
			else
				cache[poolPath] = new Stack<GameObject>();
		}
		else
		{
			if(items.Count > 0)
				go = items.Pop();
		}
		
		if(!go)
		{
			try
			{
				go = Instantiate(Resources.Load(poolPath)) as GameObject;
				go.transform.position = pos;
				go.transform.parent = Puppet.gameIstantiated;
				go.GetComponent<Pooled>().poolPath = poolPath;
			}
			catch
			{
				Debug.LogError("Cannot find asset " + poolPath);
			}
		}
		else
		{
			go.transform.position = pos;
			go.GetComponent<Pooled>().Unpool();
		}

		return go;
	}

	public static GameObject instantiate(string name)
	{
		// The default position is the same far-off spot where pooled objects are parked.
		return Pooled.instantiate(name, new Vector3(-100000f, -100000f, -100000f), null);
	}

	public static GameObject instantiate(GameObject original, Vector3 pos, Stack<GameObject> items = null)
	{
		GameObject go = null;

		if(items == null)
		{
			// The prefab name is the key, so prefabs sharing a name share one stack.
			string key = original.name;
			if(cache.TryGetValue(key, out items))
			{
				if (items.Count > 0)
					go = items.Pop();
			}
			else
				cache[key] = new Stack<GameObject>();
		}
		else if(items.Count > 0)
		{
			go = items.Pop();
		}

		if (!go)
		{
			go = Instantiate(original);
			go.transform.position = pos;
			go.transform.parent = Puppet.gameIstantiated;
			go.GetComponent<Pooled>().poolPath = original.name;
		}
		else
		{
			go.transform.position = pos;
			go.GetComponent<Pooled>().Unpool();
		}

		return go;
	}

	public static GameObject instantiate(GameObject original)
	{
		return Pooled.instantiate(original, new Vector3(-100000f, -100000f, -100000f), null);
	}

	public void Pool()
	{
		this.enabled = false;
		int i = this.colliders.Length;
		while (i-- > 0)
		{
			this.colliders[i].enabled = false;
		}
		i = this.renderers.Length;
		while (i-- > 0)
		{
			this.renderers[i].enabled = false;
		}
		i = this.behaviours.Length;
		while (i-- > 0)
		{
			this.behaviours[i].enabled = false;
		}

		// The stack is looked up on the first Pool and kept from then on.
		if (myStack == null)
		{
			if(!cache.TryGetValue(poolPath, out myStack))
				cache[poolPath] = new Stack<GameObject>();
			myStack = cache[poolPath];
		}
		this.myStack.Push(base.gameObject);
		base.transform.position = new Vector3(-100000f, -100000f, -100000f);
		pooled = true;
		base.transform.parent = Puppet.pooledGOs;
	}

	public Stack<GameObject> GetStack()
	{
		if (myStack == null)
		{
			if(!cache.TryGetValue(poolPath, out myStack))
				cache[poolPath] = myStack = new Stack<GameObject>();
		}

		return myStack;
	}

	public static Stack<GameObject> GetStack(string poolPath)
	{
		Stack<GameObject> stack;
		if (!cache.TryGetValue(poolPath, out stack))
			cache[poolPath] = stack = new Stack<GameObject>();
		return stack;
	}

	public void Unpool()
	{
		// The component disables itself first, but it is among behaviours, so the loop enables it
		// again; the caller sets the position before this runs.
		this.enabled = false;
		int i = this.colliders.Length;
		while (i-- > 0)
		{
			this.colliders[i].enabled = true;
		}
		i = this.renderers.Length;
		while (i-- > 0)
		{
			this.renderers[i].enabled = true;
		}
		i = this.behaviours.Length;
		while (i-- > 0)
		{
			this.behaviours[i].enabled = true;
		}

		pooled = false;
		base.transform.parent = Puppet.gameIstantiated;
	}
}
