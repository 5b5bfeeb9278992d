/*
 * A singleton component loads the level and background packages from Resources once, in Awake. It
 * then returns the loop data for the mission in Global.playMission, which counts from 1, so
 * mission 1 reads entry 0.
 */
using System.Collections.Generic;

using UnityEngine;



namespace RunAndJump {

	public class Session : Singleton<Session> {

		LevelsPackage _levels;



		LevelsBackground _bgs;



		void Awake() {



			_levels = Resources.Load<LevelsPackage>(LevelsPackage.ResourcePath);

			_bgs 	= Resources.Load<LevelsBackground>(LevelsBackground.ResourcePath);

		}





		public List<LevelLoopData> GetLevelLoopData() {

			return _levels.allLevel[Global.In().playMission-1].levelsList;



		}



		public List<LevelLoopData> GetBgLoopData() {

			return _bgs.allLevelBg[Global.In().playMission-1].levelsList;

			

		}





	}



}
