// Plain stand-ins for the game's components.
using UnityEngine;

public sealed class Vagon : MonoBehaviour { }

public sealed class Ship : MonoBehaviour { }

public sealed class Container : MonoBehaviour { }
