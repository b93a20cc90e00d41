/*
 * Declares an obstacle type that adds nothing to Damageable.
 */
using UnityEngine;

public class Obstacle : Damageable {}
