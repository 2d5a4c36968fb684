using System.Collections.Generic;
using StateMachineSystem;
using UnityEngine;
using Z.UI;

/// <summary>
/// The visiting animals: their manager with one config per kind (Bee, Bird, Butterfly, Frog, Ladybug,
/// Snail), the pool and the landing-spot registry, the six prefabs with their state configs, the
/// landing areas on the ornaments, and the creature panel (the player drags it aside).
/// </summary>
public static partial class GameScene
{
    private static void BuildAnimals()
    {
        var panel = UI(canvas, "AnimalPanel", typeof(UIReferenceComponent));
        Parts(panel, "Toggle1_Toggle", "Toggle2_Toggle", "Toggle3_Toggle", "Toggle4_Toggle", "Toggle5_Toggle", "Toggle6_Toggle",
            "Close_Button");
        panel.AddComponent<DragUI>();
        var animalUI = panel.AddComponent<AnimalUIController>();
        Set(animalUI, ("ui", panel.GetComponent<UIReferenceComponent>()));

        var animals = Child(world, "Animals");
        Set(animals.AddComponent<AnimalPool>(), ("animalParent", animals.transform));
        animals.AddComponent<AnimalTargetManager>();
        Set(animals.AddComponent<AnimalManager>(), ("screenBoundCollider", screenBound), ("AnimalUIController", animalUI),
            ("SceneRoot", garden.transform), ("GroundTransform", garden.transform.Find("Ground")),
            ("animalConfigs", new List<AnimalManager.AnimalConfig>
            {
                AnimalKind<Bee>(AnimalType.Bee, 3, Flight(2f), Stay()),
                AnimalKind<Bird>(AnimalType.Bird, 2, Flight(1.5f), Stay()),
                AnimalKind<Butterfly>(AnimalType.Butterfly, 3, Flight(1f), Stay()),
                // One frog at a time: the frogs share the blackboard that keeps where a jump started.
                AnimalKind<Frog>(AnimalType.Frog, 1,
                    Config<IdleStateSO>(1f, idle => idle.idleToEnterProbability = 10),
                    Config<FlyStartStateSO>(0.2f, jump =>
                    {
                        jump.maxHeight = 1f;
                        jump.animationDuration = 0.6f;
                        jump.forwardDistance = 1.5f;
                    }),
                    Config<FlyEndStateSO>(0.2f, fall => fall.exitToIdleProbability = 70)),
                AnimalKind<Ladybug>(AnimalType.Ladybug, 3, Flight(1f), Stay()),
                // The snail creeps along the ground: the frog's jump, flat and slow (one at a time, as the frog).
                AnimalKind<AnimalBase>(AnimalType.Snail, 1,
                    Config<IdleStateSO>(2f, idle => idle.idleToEnterProbability = 50),
                    Config<FlyStartStateSO>(0.5f, creep =>
                    {
                        creep.maxHeight = 0f;
                        creep.animationDuration = 4f;
                        creep.forwardDistance = 0.4f;
                    }),
                    Config<FlyEndStateSO>(0.2f, stop => stop.exitToIdleProbability = 50)),
            }));
    }

    /// <summary>
    /// Every ornament prefab takes animals: birds on a strip along its top, the insects and the frog
    /// inside its body. Runs once the ornament registry has built the prefabs.
    /// </summary>
    private static void BuildAnimalStayPoints()
    {
        foreach (Transform prefab in prefabs.transform)
        {
            var body = prefab.GetComponent<BoxCollider2D>();
            if (prefab.GetComponent<Ornament>() == null || body == null) continue;
            Vector2 size = body.size, foot = body.offset - size / 2f;
            prefab.gameObject.AddComponent<AnimalStayPoint>().stayRectAreas = new List<StayRectArea>
            {
                new StayRectArea { pointType = AnimalStayPoint.StayPointType.Top, rect = new Rect(foot.x + 0.1f, foot.y + size.y, size.x - 0.2f, 0.02f) },
                new StayRectArea { pointType = AnimalStayPoint.StayPointType.Inside, rect = new Rect(foot.x + 0.2f, foot.y + size.y * 0.3f, size.x - 0.4f, size.y * 0.5f) },
            };
        }
    }

    /// <summary>A kind of animal: its data, its prefab (a T with a state machine of the given configs) and its cap.</summary>
    private static AnimalManager.AnimalConfig AnimalKind<T>(AnimalType type, int max, params StateSO[] states) where T : AnimalBase
    {
        string name = type.ToString();
        var data = ScriptableObject.CreateInstance<AnimalDataSO>();
        data.name = data.animalName = name;
        data.animalType = type;

        var root = Child(prefabs, name, typeof(SpriteRenderer), typeof(Animator));
        var sprite = root.GetComponent<SpriteRenderer>();
        sprite.sprite = BlankSprite(name, 32, 32, true);
        sprite.sortingLayerID = SortingLayer.NameToID("Default");
        sprite.sortingOrder = 100;
        root.GetComponent<Animator>().runtimeAnimatorController = AnimalAnimator(name);
        var body = root.AddComponent<BoxCollider2D>();
        body.isTrigger = true;
        body.size = new Vector2(0.32f, 0.32f);
        body.offset = new Vector2(0f, 0.16f);
        root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        Set(root.AddComponent<StateMachine>(), ("stateConfigs", new List<StateSO>(states)),
            ("blackboard", ScriptableObject.CreateInstance<BlackboardSO>()));
        return new AnimalManager.AnimalConfig
        {
            name = name, animalData = data, maxAnimalsPerType = max, prefabs = new List<AnimalBase> { root.AddComponent<T>() },
        };
    }

    /// <summary>The flight of the flying animals (a bird's S-curve, the insects too).</summary>
    private static BirdWalkStateSO Flight(float speed) => Config<BirdWalkStateSO>(0.5f, walk => walk.moveSpeed = speed);

    /// <summary>A perch of 5 to 20 s.</summary>
    private static StayStateSO Stay() => Config<StayStateSO>(0.5f, stay =>
    {
        stay.minStayTime = 5f;
        stay.maxStayTime = 20f;
    });

    private static TState Config<TState>(float checkInterval, System.Action<TState> fill) where TState : StateSO
    {
        var config = ScriptableObject.CreateInstance<TState>();
        config.name = typeof(TState).Name;
        config.transitionCheckInterval = checkInterval;
        fill(config);
        return config;
    }

    /// <summary>The animal's animator: a state per bool the states set (Walk, Stay, Interact_Enter, Interact_Exit), else Idle.</summary>
    private static AnimatorController AnimalAnimator(string name)
    {
        var controller = new AnimatorController { name = name };
        var idle = controller.AddState("Idle");
        var toIdle = controller.AddAnyStateTransition(idle);
        toIdle.canTransitionToSelf = false;
        foreach (var state in new[] { "Walk", "Stay", "Interact_Enter", "Interact_Exit" })
        {
            controller.AddParameter(state, AnimatorControllerParameterType.Bool);
            var transition = controller.AddAnyStateTransition(controller.AddState(state));
            transition.canTransitionToSelf = false;
            transition.AddCondition(AnimatorConditionMode.If, 0f, state);
            toIdle.AddCondition(AnimatorConditionMode.IfNot, 0f, state);
        }

        return controller;
    }
}
