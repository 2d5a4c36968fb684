using UnityEngine;
using Z.UI;

/// <summary>
/// The visiting animals: their manager, pool and landing-spot registry, and the creature panel.
/// </summary>
public static partial class GameScene
{
    private static void BuildAnimals()
    {
        var panel = UI(canvas, "AnimalPanel", typeof(UIReferenceComponent));
        Parts(panel, "Toggle1_Toggle", "Toggle2_Toggle", "Toggle3_Toggle", "Toggle4_Toggle", "Toggle5_Toggle", "Toggle6_Toggle",
            "Close_Button");
        var animalUI = panel.AddComponent<AnimalUIController>();
        Set(animalUI, ("ui", panel.GetComponent<UIReferenceComponent>()));

        var animals = Child(world, "Animals");
        Set(animals.AddComponent<AnimalPool>(), ("animalParent", animals.transform));
        animals.AddComponent<AnimalTargetManager>();
        Set(animals.AddComponent<AnimalManager>(), ("screenBoundCollider", screenBound), ("AnimalUIController", animalUI),
            ("SceneRoot", garden.transform), ("GroundTransform", garden.transform.Find("Ground")));
    }
}
