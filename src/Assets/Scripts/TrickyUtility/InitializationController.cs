/*
 * Declares a Controller subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitializationController : Controller
{

}
