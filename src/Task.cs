/*
 * Holds one task's numbers, flags and type. hasComplete reports true once savedNum reaches target,
 * so with a target of 500 a savedNum of 500 counts as complete. complete does nothing.
 */
using UnityEngine;




public class Task

{

	public int target,savedNum,id,currenNum,picId;



	public bool single = true,dailyTask = true;



	public enum TaskType

	{

		kMeter = 1,

		kScore = 2,

		kMissiles = 3,

		kCoin = 4,

		kRocketTime = 5,

		kMagnentTime = 6,

		kProtectTime = 7,

		kJumpTimes = 8,


	}



	public TaskType taskType = Task.TaskType.kMeter;



	public bool hasComplete()

	{

		if (savedNum >= target) 

		{

			return true;

		}

		

		return false;

	}



	public void complete(float _percent)

	{
	}



}
