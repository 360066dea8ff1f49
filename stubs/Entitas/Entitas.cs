// Replacement for the old Entitas (Pool/ISetPool API): entities, components, pools, groups, matchers and
// systems, written from the calls that the game makes. Compiled into the game assembly, because the
// generated code in src/Generated extends Entity, Pool and Pools as partial classes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Entitas;

public interface IComponent { }

public partial class Entity
{
    readonly IComponent[] _components;
    internal Pool _pool;
    public bool isEnabled { get; internal set; } = true;

    public Entity(int totalComponents) { _components = new IComponent[totalComponents]; }

    public bool HasComponent(int index) { return _components[index] != null; }
    public IComponent GetComponent(int index) { return _components[index]; }

    public Entity AddComponent(int index, IComponent component)
    {
        if (HasComponent(index)) throw new InvalidOperationException("Entity already has component " + index);
        return ReplaceComponent(index, component);
    }

    /// <summary>Adds or replaces; a replaced component counts as added for the groups' OnEntityAdded.</summary>
    public Entity ReplaceComponent(int index, IComponent component)
    {
        _components[index] = component;
        _pool.OnChanged(this, index, component != null);
        return this;
    }

    public Entity RemoveComponent(int index)
    {
        if (!HasComponent(index)) throw new InvalidOperationException("Entity has no component " + index);
        return ReplaceComponent(index, null);
    }

    internal void RemoveAllComponents()
    {
        for (int i = 0; i < _components.Length; i++) if (_components[i] != null) RemoveComponent(i);
    }
}

public partial class Pool
{
    readonly int _totalComponents;
    readonly List<Entity> _entities = new List<Entity>();
    /// <summary>
    /// This stub keys groups by matcher reference, because Matcher does not override Equals or
    /// GetHashCode, so two AllOf calls with the same indices get two separate groups; Entitas
    /// compares matchers by their indices and shares one group between them.
    /// </summary>
    readonly Dictionary<IMatcher, Group> _groups = new Dictionary<IMatcher, Group>();

    public Pool(int totalComponents) { _totalComponents = totalComponents; }

    public Entity CreateEntity()
    {
        var entity = new Entity(_totalComponents) { _pool = this };
        _entities.Add(entity);
        return entity;
    }

    /// <summary>
    /// An entity that is not in this pool is removed silently by this stub, whereas Entitas's
    /// DestroyEntity throws when the pool does not contain the entity.
    /// </summary>
    public void DestroyEntity(Entity entity)
    {
        entity.RemoveAllComponents();
        entity.isEnabled = false;
        _entities.Remove(entity);
    }

    public Entity[] GetEntities(IMatcher matcher) { return GetGroup(matcher).GetEntities(); }

    public Group GetGroup(IMatcher matcher)
    {
        if (!_groups.TryGetValue(matcher, out var group))
        {
            _groups[matcher] = group = new Group(matcher);
            foreach (var e in _entities) group.Handle(e, false);
        }
        return group;
    }

    internal void OnChanged(Entity entity, int index, bool added)
    {
        foreach (var group in _groups.Values.ToList())
            if (group.matcher.indices.Contains(index)) group.Handle(entity, added);
    }

    public void ClearGroups() { _groups.Clear(); }

    /// <summary>This replacement keeps no pools of spare components, so there is nothing to clear.</summary>
    public void ClearComponentPools() { }

    public void Reset()
    {
        ClearGroups();
        foreach (var e in _entities.ToList()) DestroyEntity(e);
    }
}

public class Group
{
    internal readonly IMatcher matcher;
    readonly List<Entity> _entities = new List<Entity>();
    public event Action<Group, Entity> OnEntityAdded;

    public Group(IMatcher matcher) { this.matcher = matcher; }

    public int count { get { return _entities.Count; } }
    public Entity[] GetEntities() { return _entities.ToArray(); }
    public Entity GetSingleEntity() { return _entities.SingleOrDefault(); }

    internal void Handle(Entity entity, bool added)
    {
        if (!entity.isEnabled || !matcher.Matches(entity)) { _entities.Remove(entity); return; }
        if (!_entities.Contains(entity)) _entities.Add(entity);
        else if (!added) return;
        OnEntityAdded?.Invoke(this, entity);
    }
}

public interface IMatcher
{
    int[] indices { get; }
    bool Matches(Entity entity);
}

public class Matcher : IMatcher
{
    public int[] indices { get; private set; }
    public static IMatcher AllOf(params int[] indices) { return new Matcher { indices = indices }; }
    public static IMatcher AllOf(params IMatcher[] matchers) { return AllOf(matchers.SelectMany(m => m.indices).ToArray()); }
    public bool Matches(Entity entity) { return indices.All(entity.HasComponent); }
}

public struct TriggerOnEvent
{
    public IMatcher trigger;
}

public static class MatcherExtension
{
    public static TriggerOnEvent OnEntityAdded(this IMatcher matcher) { return new TriggerOnEvent { trigger = matcher }; }
}

public interface ISystem { }
public interface IInitializeSystem : ISystem { void Initialize(); }
public interface IExecuteSystem : ISystem { void Execute(); }
public interface ITearDownSystem : ISystem { void TearDown(); }
public interface ISetPool { void SetPool(Pool pool); }

public interface IReactiveSystem : ISystem
{
    TriggerOnEvent trigger { get; }
    void Execute(List<Entity> entities);
}

/// <summary>Collects the entities that the trigger's group reports and hands them to the wrapped system once a frame.</summary>
public class ReactiveSystem : IExecuteSystem
{
    public readonly IReactiveSystem subsystem;
    readonly Group _group;
    readonly List<Entity> _collected = new List<Entity>();

    public ReactiveSystem(Pool pool, IReactiveSystem subsystem)
    {
        this.subsystem = subsystem;
        _group = pool.GetGroup(subsystem.trigger.trigger);
        _group.OnEntityAdded += Collect;
    }

    void Collect(Group group, Entity entity) { if (!_collected.Contains(entity)) _collected.Add(entity); }

    public void Execute()
    {
        var entities = _collected.Where(e => e.isEnabled).ToList();
        _collected.Clear();
        if (entities.Count > 0) subsystem.Execute(entities);
    }

    public void Deactivate() { _group.OnEntityAdded -= Collect; _collected.Clear(); }
}

public static class PoolExtension
{
    /// <summary>Sets the pool of an ISetPool system and wraps a reactive system.</summary>
    public static ISystem CreateSystem(this Pool pool, ISystem system)
    {
        (system as ISetPool)?.SetPool(pool);
        return system is IReactiveSystem reactive ? new ReactiveSystem(pool, reactive) : system;
    }
}

public class Systems : IInitializeSystem, IExecuteSystem, ITearDownSystem
{
    readonly List<ISystem> _systems = new List<ISystem>();

    public Systems Add(ISystem system) { _systems.Add(system); return this; }
    public void Initialize() { foreach (var s in _systems) (Unwrap(s) as IInitializeSystem)?.Initialize(); }
    public void Execute() { foreach (var s in _systems.OfType<IExecuteSystem>()) s.Execute(); }
    public void TearDown() { foreach (var s in _systems) (Unwrap(s) as ITearDownSystem)?.TearDown(); }
    public void ClearReactiveSystems() { foreach (var s in _systems.OfType<ReactiveSystem>()) s.Deactivate(); }
    static ISystem Unwrap(ISystem s) { return s is ReactiveSystem r ? r.subsystem : s; }
}

public class Feature : Systems
{
    public Feature(string name) { }
}

public partial class Pools
{
    static Pools _sharedInstance;
    public static Pools sharedInstance { get { return _sharedInstance ??= new Pools(); } }
}

/// <summary>Ties a view to its entity (the Unity integration's EntityLink).</summary>
public class EntityLink : MonoBehaviour
{
    public Entity entity;
}

public static class GameObjectExtension
{
    public static EntityLink Link(this GameObject gameObject, Entity entity, Pool pool)
    {
        var link = gameObject.GetComponent<EntityLink>() ?? gameObject.AddComponent<EntityLink>();
        link.entity = entity;
        return link;
    }
}
