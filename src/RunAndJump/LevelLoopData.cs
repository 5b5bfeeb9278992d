/*
 * Holds level data containers: LevelList wraps a list of LevelLoopData, and two ScriptableObject
 * assets keep lists of LevelList with a currentLevel index.
 */
namespace RunAndJump
{
	using UnityEngine;

    [System.Serializable]
    public class LevelList
    {
        public System.Collections.Generic.List<LevelLoopData> levelsList;

        /// <summary>
        /// A new LevelList starts with one default LevelLoopData, so levelsList is not empty right
        /// after construction.
        /// </summary>
        public LevelList()
        {
            levelsList = new System.Collections.Generic.List<LevelLoopData>();
            levelsList.Add(new LevelLoopData());
        }
    }

    public class LevelsBackground : ScriptableObject
    {
        /// <summary>
        /// ResourcePath and FullPath name the same asset, once relative to a Resources folder and
        /// once from the project root.
        /// </summary>
        public const string ResourcePath = "LevelsBackgroud";
        public const string FullPath = "Assets/Resources/LevelsBackgroud.asset";
        public int currentLevel;
        public System.Collections.Generic.List<LevelList> allLevelBg;
    }

    public class LevelsPackage : ScriptableObject
    {
		public const string Suffix = "Road";
        public const string ResourcePath = "LevelsPackage";
        public const string FullPath = "Assets/Resources/LevelsPackage.asset";

        public System.Collections.Generic.List<LevelMetadata> metadataList;
        public bool hasChanges = false;
        public int currentLevel;
        public System.Collections.Generic.List<LevelList> allLevel;
    }

}
