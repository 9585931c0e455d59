/*
 * Marker PropertyAttribute with no data; any effect comes from a matching property drawer.
 */
using UnityEngine;

public class DisableAttribute : PropertyAttribute { }
