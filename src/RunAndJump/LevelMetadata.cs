/*
 * Serializable data classes for level setup: LevelMetadata pairs a scene asset with a display
 * name, and LevelLoopData holds a list of scene numbers with loop and length counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace RunAndJump {
    [Serializable]
    public class LevelMetadata {
        public UnityEngine.Object scene;

        [SerializeField]
        private string levelName;
        public string LevelName {
            get {
                // A null or empty name reads as "Untitled"; the setter stores the value unchanged,
                // so the field itself can stay empty.
                return (levelName == null || levelName == string.Empty)? "Untitled" : levelName;
            }
            set {
                levelName = value; 
            }
        }
        public string SceneName {
            get{
                // Logs on every read, then returns the name of the referenced scene object.
                Debug.Log("Scene Name : " + scene.name);
                return scene.name; 
            }
        }
    }

    [System.Serializable]
    public class LevelLoopData {
        public List <int> scenes;
        public int loop = 1;
		public int length=1;

        
		/// <summary>
		/// A new instance starts with one scene entry of 1, and loop and length of 1.
		/// </summary>
		public LevelLoopData(){
            scenes = new List<int>();
            scenes.Add(1);
        }
    }
}
