// Stand-in for the Glow image effect (Standard Assets): a plain component that draws nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour { }
