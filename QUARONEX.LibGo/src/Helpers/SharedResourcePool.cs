namespace QUARONEX.LibGo.Helpers;

using QUARONEX.LibGo.Collections;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A thread-safe collection of a specified resource where more usages of this resource can created as necessary. A resource is disposed once no usages are referenced any longer.
/// </summary>
public class SharedResourcePool<T>
	 : IEnumerable<T>
	 where T : class, IDisposable
{
	/// <summary>
	/// Protected so that the keyed subclass can use the same lock for its lookup table.
	/// </summary>
	protected readonly object lockObject = new();
	/// <summary>
	/// Keyed by the resource itself. Each resource maps to every live usage, and the resource is
	/// disposed when that list becomes empty.
	/// </summary>
	private readonly Dictionary<T, UniqueList<SharedUsage<T>>> sharedResources = new();

	public IEnumerator<T> GetEnumerator()
	{
		lock (lockObject)
		{
			// The lock is held until enumeration ends or the enumerator is disposed, so other pool
			// calls block during a foreach. Holding a lock across yield also ties it to the thread
			// that started the foreach.
			foreach (T resource in sharedResources.Keys)
			{
				yield return resource;
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="SharedResourcePool{T}"/> class.
	/// </summary>
	public SharedResourcePool()
	{
	}

	/// <summary>
	/// Wraps the specified resource into the pool from now on.
	/// </summary>
	/// <param name="resource"></param>
	/// <returns></returns>
	/// <exception cref="NullReferenceException"></exception>
	public SharedUsage<T> MakeShared(T resource)
	{
		// Validate parameters
		if (resource == null)
		{
			throw new NullReferenceException("resource");
		}

		// Wrap the resource into a new usage
		var ownedUsage = OwnedUsage.Create(resource);

		// Handle exceptions
		try
		{
			// Make the usage shared
			return
				this.MakeShared(ownedUsage)
			;
		}
		catch
		{
			// Release clears the wrapped mark and hands the resource back without disposing it, so
			// a failed share leaves the caller's object usable.
			ownedUsage.Release();
			throw;
		}
	}

	/// <summary>
	/// Wraps the specified resource into the pool from now on.
	/// </summary>
	/// <param name="ownedUsage"></param>
	/// <returns>A shared usage offer that points to the same resource as the owned usage.</returns>
	/// <exception cref="NullReferenceException"></exception>
	/// <exception cref="Exception"></exception>
	public SharedUsage<T> MakeShared(OwnedUsage<T> ownedUsage)
	{
		// Validate parameters
		if (ownedUsage == null)
		{
			throw new NullReferenceException("ownedUsage");
		}
		if (ownedUsage.IsUsageDisposed)
		{
			throw new Exception("OwnedUsage was already disposed.");
		}

		// Add the owned usage as a shared usage to the list
		lock (lockObject)
		{
			// Register runs before Add. If the resource is already shared, Add throws after
			// Register has changed the keyed table.
			Register(ownedUsage.Resource);
			var sharedUsage = new SharedUsage<T>(this, ownedUsage.Resource);
			var attachedUsages = new UniqueList<SharedUsage<T>>(1)
			{
				sharedUsage
			};
			sharedResources.Add(ownedUsage.Resource, attachedUsages);

			// ReleaseInternal keeps the UsageWrapped mark, so the resource stays marked while the
			// pool owns it, and the owned usage no longer disposes it.
			ownedUsage.ReleaseInternal();

			return sharedUsage;
		}
	}

	protected virtual void Register(T resource)
	{
	}

	protected virtual void Unregister(T resource)
	{
	}

	/// <summary>
	/// Creates an additional shared usage of a resource that was already made shared in this pool.
	/// </summary>
	/// <param name="resource"></param>
	/// <returns>One additional usage of the same shared pool.</returns>
	/// <exception cref="Exception"></exception>
	protected internal SharedUsage<T> CreateAdditionalUsage(T resource)
	{
		lock (lockObject)
		{
			if (sharedResources.TryGetValue(resource, out UniqueList<SharedUsage<T>>? attachedUsages))
			{
				var usage = new SharedUsage<T>(this, resource);

				attachedUsages.Add(usage);

				return usage;
			}

			// A resource is only known here while it has at least one usage; after the last one is
			// disposed, this throws.
			throw new Exception("The resource was never made shared.");
		}
	}

	/// <summary>
	/// Disposing a used usage. Do not use otherwise!
	/// </summary>
	/// <param name="usage"></param>
	/// <exception cref="Exception"></exception>
	internal void DisposeUsage(SharedUsage<T> usage)
	{
		T? resource = default(T);
		try
		{
			lock (lockObject)
			{
				// Try to get the resource
				T targetResource = usage.Resource;
				if (sharedResources.TryGetValue(targetResource, out UniqueList<SharedUsage<T>>? attachedUsages))
				{
					// Try to remove the usage from the list
					if (attachedUsages.Remove(usage))
					{
						// Check whether there are no usages left
						if (attachedUsages.Count == 0)
						{
							// Mark the resource as not wrapped which means that it can be wrapped again (as new)
							if (targetResource is IDisposableEx iDisposableEx)
							{
								// Cleared before disposal so the same object could be wrapped
								// again by OwnedUsage.Create.
								iDisposableEx.UsageWrapped = false;
							}

							// Dispose the resource. This disposal is done under lock because otherwise other 
							// threads may want to wrap the same resource again before all resource are really
							// disposed. This would cause issues because wrapping may cause reloading of a
							// resource which may need exclusive file access which collides with the still not really
							// disposed resource from before.
							try
							{
								Unregister(targetResource);
							}
							finally
							{
								// First remove the reference from the dictionary, so that reentrancy issues are avoided
								sharedResources.Remove(targetResource);

								// Then dispose outside the lock to avoid deadlocks by multiple concurrent dispose calls
								// which dispose different resources but each waits on application internal locks.
								// (e.g. potential deadlock due to disposing 3D resources and waiting for GPU execution
								// which needs a self-referencing texture lookup that again locks the resource which wants
								// to be disposed)
								resource = targetResource;
							}
						}
					}
					else
					{
						throw new Exception("The usage was not in the list of usages.");
					}
				}
				else
				{
					throw new Exception("The resource was never made shared.");
				}
			}
		}
		finally
		{
			// Runs after the lock is released, and only when the last usage went away; on every
			// other path resource stays null.
			resource?.Dispose();
		}
	}
}

/// <summary>
/// An available source that can wrap a certain resource into a resource pool with shared usage.
/// </summary>
public class SharedResourcePool<TK, T>
	: SharedResourcePool<T>
	where T : class, IDisposable
{
	private readonly Func<T, TK?> getKeyFunc;
	private readonly Dictionary<TK, T> loadedResources;

	/// <summary>
	/// Initializes a new instance of the <see cref="SharedResourcePool{TK,T}"/> class.
	/// </summary>
	/// <param name="getKeyFunc">A function that returns a unique key for a specified resource. A return value of "null" means that no key was determined.</param>
	/// <param name="equalityComparer">The equality comparer used to find resources in the resource pool.</param>
	public SharedResourcePool(Func<T, TK?> getKeyFunc, IEqualityComparer<TK> equalityComparer = null)
	{
		this.getKeyFunc = getKeyFunc;
		this.loadedResources = new(equalityComparer);
	}

	protected override void Register(T resource)
	{
		var key = this.getKeyFunc(resource);
		// A null key means the resource cannot be looked up and is only tracked by the base pool.
		if (key != null && !this.loadedResources.TryAdd(key, resource))
		{
			//It's ok to overwrite an existing entry here, because if multiple resource
			// copies are wrapped as shared usages, only the last one is retrieved by TryGetCachedResource.
			//So due to usage sharing, only the last resource does include a more refined version of the resource
			// if multiple versions are wrapped while usages of the previous versions still exist.
			this.loadedResources[key] = resource;
		}
	}

	protected override void Unregister(T resource)
	{
		var key = this.getKeyFunc(resource);
		// The reference check stops an older copy's last release from removing the newer copy that
		// replaced it under the same key.
		if (key != null && this.loadedResources.TryGetValue(key, out var currResource) && ReferenceEquals(resource, currResource))
		{
			// Unregister only the current reference.
			// If a newer copy of the resource has replaced this entry in the meantime,
			// then that newer resource stays registered.
			this.loadedResources.Remove(key);
		}
	}

	/// <summary>
	/// Checks whether a resource with the specified key is already loaded.
	/// </summary>
	/// <param name="key">The resource key that is used to request a cached resource. If null is passed, no resource is found.</param>
	/// <param name="newUsage">If the resource was found in memory, an additional usage is provided.</param>
	/// <returns></returns>
	public bool TryGetCachedResource(TK? key, out SharedUsage<T>? newUsage)
	{
		// Same lock as the base pool, so the lookup and the new usage happen together and the
		// resource cannot be released in between.
		lock (this.lockObject)
		{
			if (key != null && this.loadedResources.TryGetValue(key, out T? loadedResource))
			{
				// There is already an usage of this resource. Return a new usage of the same resource.
				newUsage = this.CreateAdditionalUsage(loadedResource);

				return true;
			}
			else
			{
				newUsage = null;

				return false;
			}
		}
	}
}
