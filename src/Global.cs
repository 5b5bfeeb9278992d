/*
 * Process-wide singleton holding saved player state (currency, unlocked level, current mission,
 * settings and task lists), loaded from PlayerPrefs on the first call to In(). Task data lives in
 * SQLite. On first run crateTable builds TaskInfo, with 12 daily templates, and MissionTask, with
 * 27 level tasks; getNewTask copies three templates into DailyTask; readTasks loads DailyTask and
 * MissionTask into the DailyTask and LevelTask lists. During play checkTask compares progress with
 * targets, saves finished tasks through updateTask, and then grants the daily gift or unlocks a
 * level; saveTask stores accumulated progress at game over. Each database method opens and closes
 * its own connection.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System.Collections.Generic;

public class Global
{

    public enum PropertyEnum
    {
        pProp,
        pTime,
        pCoin
    };

    public bool onPhone = true;
    public bool payVersion = true;

	//任务
	public List<Task> DailyTask = new List<Task>();
	/// <summary>
	/// Filled by readTasks in table order; the three tasks for unlockLevel n sit at indices 3n to
	/// 3n+2.
	/// </summary>
	public List<Task> LevelTask = new List<Task>();
	//任务

    public float baseTime = 150;

    /// <summary>
    /// Date last recorded by isSameDay, as DateTime.Today.ToString(); empty until first set.
    /// </summary>
    private string todayDate = string.Empty;

	public int[] propLevel = new int[3];					// (礼盒，时间，金币)属性参数等级
	public float[] propUpData = new float[]{5,5,5};

	//属性参数
	int versionCode = 161023;
	/// <summary>
	/// Base skill values, read by getSkillNow at index _playerId + _skillType * 3.
	/// </summary>
	float[] property = { 
		   0,   0,   2,      //pro
		   0, 0,   0,        //Time
		   0,   1,  0,       //coin
		   0,  0.4f,  //jf
		   0.8f,   0,  50,    // ds
		   100,  0,  50,   //coin
		   200               //life
	   };
	/// <summary>
	/// Read by getSkillType at _playerId * 2 + _skillId, which gives each player two slots.
	/// </summary>
	int[] playerSkill = { 0, 2, 2, 3 ,0,3};

	/// <summary>
	/// Indexed by skill type 0 to 5; getSkillNow reads increaseSkill only for types 4 and 5.
	/// </summary>
	float[] maxSkill = { 10,10,10,10,300,400 };
	int[] increaseSkill = { 5, 5, 5, 5, 5, 10 };

    public int[] coinUpGold = { 40000, 60000, 100000, 160000 };
    public int[] propGold = { 1500,1750,2400,2950,3900,9800,12700,16200,20800,26600};
	public int[] costGold = {1250, 1400, 1700, 1950, 2350, 
							2750,3250, 3850, 4550, 5350, 
							12700, 14900, 17700, 20800,24600, 
							29000, 34300, 40400, 47800, 56300};
	//属性参数

	public bool unlockVersion = false;
	public bool noAdVersion = false;

	public string loadName;
	public int goldNum = 0;   
	public int useBike = 0;
	public int diamondNum = 0;
	public int unlockLevel = 0;
	public int playMission;
	public int gameTimes = 0;
	public int bgMusicOn;
	public int effectOn;

	/// <summary>
	/// -1 after the player rates; otherwise the number of game overs that GameOver has counted.
	/// </summary>
	public int commentCount;

    /// <summary>
    /// instance is assigned before init runs because init can call instance.crateTable on first
    /// launch.
    /// </summary>
    public static Global In()
    {
        if (instance == null)
        {
            instance = new Global();
            instance.init();
        }
        return instance;
    }

    public void init()
    {
        PlayerPrefs.SetInt("versionCode", versionCode);
		// When unlockVersion is set, the stored currency and unlocked level are overwritten before
		// being read back below.
		if (unlockVersion)
		{
            
            PlayerPrefs.SetInt("goldNum", 999999999);
            PlayerPrefs.SetInt("diamondNum", 999999);
			PlayerPrefs.SetInt("unlockLevel", 8);
		}

        goldNum = PlayerPrefs.GetInt("goldNum", 0);
        diamondNum = PlayerPrefs.GetInt("diamondNum", 0);

        // The first level is unlocked by default, so unlockLevel starts at 1.
        unlockLevel = PlayerPrefs.GetInt("unlockLevel", 1);
        noAdVersion = PlayerPrefs.GetInt("noAdVersion", 0) == 1;
        Debug.Log("noAdVersion " + noAdVersion);
        commentCount = PlayerPrefs.GetInt("commentCount", 0);

        useBike = PlayerPrefs.GetInt("useBike");

        // Drawn again from 0 to 99 each time getNewTask runs; getGift pays coins below 50 and
        // diamonds from 50 up.
        prise = PlayerPrefs.GetInt("Gift",0);

        if (!PlayerPrefs.HasKey("unlock0"))
        {
            PlayerPrefs.SetInt("unlock0", 1);
        }
        playMission = PlayerPrefs.GetInt("playMission", 1);

        propLevel[(int)PropertyEnum.pProp] = PlayerPrefs.GetInt("propLevel", 0);
        propLevel[(int)PropertyEnum.pTime] = PlayerPrefs.GetInt("timeLevel", 0);
        propLevel[(int)PropertyEnum.pCoin] = PlayerPrefs.GetInt("coinLevel", 0);

        todayDate = PlayerPrefs.GetString("todayDate", string.Empty);

        bgMusicOn = PlayerPrefs.GetInt("bgMusicOn", 1);
        effectOn = PlayerPrefs.GetInt("effectOn", 1);

        // The firstRun flag in PlayerPrefs limits table creation to the first launch.
        if (PlayerPrefs.GetInt("firstRun", 1) == 1)
        {
            PlayerPrefs.SetInt("firstRun", 0);
            instance.crateTable();
        }
    }

    private void openDB()
    {
        Debug.Log("URI=file:" + Application.persistentDataPath + "/sqlite4unity.db");
        // An open connection is reused; the database file lives in persistentDataPath.
        if (sql == null)
            sql = new SQLiteHelper("URI=file:" + Application.persistentDataPath + "/sqlite4unity.db");
    }

    private void closeDB()
    {
        if (sql != null)
        {
            Debug.Log("closeDB");
            sql.CloseConnection();
            sql = null;
        }
    }

    public void versionUpdate()
    {
        openDB();

        // A MissionTask table with fewer than 27 rows gets rows 25 to 27 added, because readTasks
        // builds 27 level tasks.
        int count = sql.checkCout("select count(*) from MissionTask ");
        Debug.Log("versionUpdate count " + count);

        if (count < 27)
        {
            sql.InsertValues("MissionTask", new string[] { "'25'", "2", "1", "'1'", "0", "10000" });
            sql.InsertValues("MissionTask", new string[] { "'26'", "8", "4", "'1'", "0", "10000" });
            sql.InsertValues("MissionTask", new string[] { "'27'", "4", "2", "'1'", "0", "80000" });
        }

        closeDB();
    }

    private void crateTable()
    {
        Debug.Log("crateTable");
        openDB();
        
        // Each table is created and seeded only if sqlite_master lacks it, so a second run adds no
        // duplicate rows.
        int count = sql.checkCout("select count(*) from sqlite_master where type = 'table' and name = 'TaskInfo'");
        if (count == 0)
        {
            sql.CreateTable("TaskInfo", new string[] { "ID", "Pic", "Type", "AddUp", "currentNum", "targetNum" },
                new string[] { "INTEGER", "INTEGER", "INTEGER", "BOOLEAN", "INTEGER", "INTEGER" });
            // Values are SQL literals in column order ID, Pic, Type, AddUp, currentNum, targetNum.
            // IDs 1-4, 5-8 and 9-12 are the three groups that getNewTask picks from.
            sql.InsertValues("TaskInfo", new string[] { "'1'", "1", "1", "'0'", "0", "500" });
            sql.InsertValues("TaskInfo", new string[] { "'2'", "2", "1", "'1'", "0", "2500" });
            sql.InsertValues("TaskInfo", new string[] { "'3'", "3", "2", "'0'", "0", "7000" });
            sql.InsertValues("TaskInfo", new string[] { "'4'", "4", "2", "'1'", "0", "30000" });
            sql.InsertValues("TaskInfo", new string[] { "'5'", "5", "3", "'0'", "0", "3" });
            sql.InsertValues("TaskInfo", new string[] { "'6'", "6", "3", "'1'", "0", "10" });
            sql.InsertValues("TaskInfo", new string[] { "'7'", "7", "4", "'0'", "0", "800" });
            sql.InsertValues("TaskInfo", new string[] { "'8'", "8", "4", "'1'", "0", "3000" });
            sql.InsertValues("TaskInfo", new string[] { "'9'", "9", "5", "'1'", "0", "10" });
            sql.InsertValues("TaskInfo", new string[] { "'10'", "10", "6", "'1'", "0", "15" });
            sql.InsertValues("TaskInfo", new string[] { "'11'", "11", "7", "'1'", "0", "15" });
            sql.InsertValues("TaskInfo", new string[] { "'12'", "12", "8", "'1'", "0", "100" });
        }

        count = sql.checkCout("select count(*) from sqlite_master where type = 'table' and name = 'MissionTask'");
        if (count == 0)
        {
            sql.CreateTable("MissionTask", new string[] { "ID", "Pic", "Type", "AddUp", "currentNum", "targetNum" },
               new string[] { "INTEGER", "INTEGER", "INTEGER", "BOOLEAN", "INTEGER", "INTEGER" });

            // Row order matters: readTasks turns the k-th row into LevelTask[k-1], and the code
            // groups the rows three per level.
            sql.InsertValues("MissionTask", new string[] { "'1'", "2", "1", "'1'", "0", "3000" });
            sql.InsertValues("MissionTask", new string[] { "'2'", "12", "8", "'1'", "0", "100" });
            sql.InsertValues("MissionTask", new string[] { "'3'", "7", "4", "'0'", "0", "1000" });
            sql.InsertValues("MissionTask", new string[] { "'4'", "1", "1", "'0'", "0", "400" });
            sql.InsertValues("MissionTask", new string[] { "'5'", "9", "5", "'1'", "0", "6" });
            sql.InsertValues("MissionTask", new string[] { "'6'", "4", "2", "'1'", "0", "40000" });
            sql.InsertValues("MissionTask", new string[] { "'7'", "3", "2", "'0'", "0", "7000" });
            sql.InsertValues("MissionTask", new string[] { "'8'", "12", "8", "'1'", "0", "100" });
            sql.InsertValues("MissionTask", new string[] { "'9'", "8", "4", "'1'", "0", "5000" });
            sql.InsertValues("MissionTask", new string[] { "'10'", "11", "7", "'1'", "0", "20" });
            sql.InsertValues("MissionTask", new string[] { "'11'", "2", "1", "'1'", "0", "5000" });
            sql.InsertValues("MissionTask", new string[] { "'12'", "7", "4", "'0'", "0", "900" });
            sql.InsertValues("MissionTask", new string[] { "'13'", "2", "1", "'1'", "0", "7000" });
            sql.InsertValues("MissionTask", new string[] { "'14'", "6", "3", "'1'", "0", "20" });
            sql.InsertValues("MissionTask", new string[] { "'15'", "1", "1", "'0'", "0", "650" });
            sql.InsertValues("MissionTask", new string[] { "'16'", "9", "5", "'1'", "0", "20" });
            sql.InsertValues("MissionTask", new string[] { "'17'", "8", "4", "'1'", "0", "12000" });
            sql.InsertValues("MissionTask", new string[] { "'18'", "5", "3", "'0'", "0", "5" });
            sql.InsertValues("MissionTask", new string[] { "'19'", "1", "1", "'0'", "0", "700" });
            sql.InsertValues("MissionTask", new string[] { "'20'", "8", "4", "'1'", "0", "15000" });
            sql.InsertValues("MissionTask", new string[] { "'21'", "11", "7", "'1'", "0", "100" });
            sql.InsertValues("MissionTask", new string[] { "'22'", "3", "2", "'0'", "0", "13000" });
            sql.InsertValues("MissionTask", new string[] { "'23'", "10", "6", "'1'", "0", "200" });
            sql.InsertValues("MissionTask", new string[] { "'24'", "6", "3", "'1'", "0", "50" });
            sql.InsertValues("MissionTask", new string[] { "'25'", "2", "1", "'1'", "0", "10000" });
            sql.InsertValues("MissionTask", new string[] { "'26'", "8", "4", "'1'", "0", "10000" });
            sql.InsertValues("MissionTask", new string[] { "'27'", "4", "2", "'1'", "0", "80000" });

        }

        closeDB();

    }

    public float getSkillMax(int _playerId, int _skillType)
    {
        // _playerId is not used; the cap depends only on the skill type.
        return maxSkill[_skillType];
    }

	public float getSkillNow(int _playerId, int _skillType,int _level)
	{
		// Example: player 1, type 2, level 3 reads property[7] = 1 and adds 0.2 * 3, giving 1.6.
		// Types 4 and 5 add increaseSkill per level instead; type 5 at level 2 adds 20.
		float data = property[_playerId + _skillType * 3];
        if (_level != 0)
		{
			if (_skillType < 4)
                data += 0.2f * _level;          
			else
				data += increaseSkill[_skillType] * _level;
		}
        return data;
	}

	public int getSkillType(int _playerId, int _skillId)
	{
		return playerSkill[_playerId * 2 + _skillId];
	}

	static Global instance;
    SQLiteHelper sql;
    public bool startApp = true;
    public bool firstPreSetting = true;

	public int prise;

    //任务完成检查-游戏结束检查
    public void checkTask(List<Task> _list, int _cur)
    {
        // _cur is this run's progress, added to the saved total. AddUp tasks (single false) also
        // carry the running sum in currenNum. Example: saved 2000 plus 600 this run meets a target
        // of 2500.
        for(int i=0;i<_list.Count;i++)
        {
            Task item = _list[i];
            if(!item.single)
            {
                item.currenNum = item.savedNum + _cur;            
            }
            if(item.savedNum + _cur >= item.target)
            {
                // Capped at target so the stored progress never exceeds the goal, now or at game over.
                item.savedNum = item.target;
                item.currenNum = item.target;
                Global.In().updateTask(item);
                Player.Instance.showTaskComplete(item);
                _list.RemoveAt(i);
                // A finished task is removed from _list, and i steps back so the item that moves
                // into its slot is not skipped.
                i--;
                // A daily completion may award the gift, and a mission completion may unlock the
                // next level; both first check that all three tasks of the group are done.
                if (item.dailyTask)
                {
                    getGift();                  
                }
                else
                {
                    unlockMission();
                }               
            }
        }
    }

    //保存任务
    public void saveTask()
    {
        // Needs readTasks to have filled both lists. Only AddUp tasks are written, so progress on
        // single tasks does not carry over between runs.
        openDB();
        for (int i = 0; i < 3; i++)
        {
            if (!DailyTask[i].single)
            {
                Debug.Log("saveTask " + DailyTask[i].currenNum + " " + DailyTask[i].taskType);
                DailyTask[i].savedNum = DailyTask[i].currenNum;
                sql.UpdateValues("DailyTask", new string[] { "currentNum" }, new string[] { DailyTask[i].savedNum.ToString() }, "ID", "=", DailyTask[i].id.ToString());

            }
        }

        // The current level's three tasks are saved only while unlockLevel is below 9, which keeps
        // 3 * unlockLevel + 2 within the 27 level tasks.
        if (unlockLevel < 9)
        {
            for (int i = 0; i < 3; i++)
            {
                if (!LevelTask[3 * unlockLevel + i].single)
                {
                    LevelTask[3 * unlockLevel + i].savedNum = LevelTask[3 * unlockLevel + i].currenNum;
                    sql.UpdateValues("MissionTask", new string[] { "currentNum" }, new string[] { LevelTask[3 * unlockLevel + i].savedNum.ToString() }, "ID", "=", LevelTask[3 * unlockLevel + i].id.ToString());
                }
            }
        }
        closeDB();
    }

    void unlockMission()
    {
        if (Global.In().unlockLevel < 9)
        {
            // The level goes up only when all three tasks at 3 * unlockLevel onward report
            // complete, and the new value is stored in PlayerPrefs at once.
            bool hasComplete = true;
            for (int i = 0; i < 3; i++)
            {
                if (!Global.In().LevelTask[3 * unlockLevel + i].hasComplete())
                {
                    hasComplete = false;
                    break;
                }
            }

            if (hasComplete)
            {
                Global.In().unlockLevel ++ ;
                PlayerPrefs.SetInt("unlockLevel", Global.In().unlockLevel);
            }
        }
    }

    public void getGift()
    {
        bool hasComplete = true;
        for (int i = 0; i < 3; i++)
        {
            if (!Global.In().DailyTask[i].hasComplete())
            {
                hasComplete = false;
                break;
            }
        }

        if (hasComplete)
        {
            // The reward type comes from prise, drawn in getNewTask: 0-49 gives 5000 coins, 50-99
            // gives 5 diamonds.
            if (prise < 50)
            {
                Global.In().goldNum += 5000;
                
                PlayerPrefs.SetInt("goldNum", Global.In().goldNum);
            }
            else
            {
                Global.In().diamondNum += 5;
                PlayerPrefs.SetInt("diamondNum", Global.In().diamondNum);
            }
        }

    }

    /// <summary>
    /// 当前日期是否与上次记录的日期相同
    /// </summary>
    /// <returns></returns>
    public bool isSameDay()
    {
        bool sameDay = false;
        // When the date differs, today is stored as the new date, so only the first call on a new
        // day returns false.
        if (todayDate == System.DateTime.Today.ToString())
        {
            sameDay = true;
        }
        else
        {
            sameDay = false;
            todayDate = System.DateTime.Today.ToString();
            PlayerPrefs.SetString("todayDate", todayDate);
        }
        return sameDay;
    }

    public void updateTask(Task _task)
    {
        openDB();

        // Writes savedNum, not currenNum, to the table that matches the task's kind.
        if (_task.dailyTask)
            sql.UpdateValues("DailyTask", new string[] { "currentNum" }, new string[] { _task.savedNum.ToString() }, "ID", "=", _task.id.ToString());
        else
            sql.UpdateValues("MissionTask", new string[] { "currentNum" }, new string[] { _task.savedNum.ToString() }, "ID", "=", _task.id.ToString());

        closeDB();
    }

    public void readTasks()
    {
        openDB();
        // Each row becomes six ints in column order, with AddUp stored as 1 or 0; the Task objects
        // are then built from this flat array, and AddUp 1 means single is false.
        int[] dailyData = new int[6 * 3];

        int count = 0;
        SqliteDataReader reader = sql.ReadFullTable("DailyTask");
        while (reader.Read())
        {
            dailyData[count++] = reader.GetInt32(reader.GetOrdinal("ID"));
            dailyData[count++] = reader.GetInt32(reader.GetOrdinal("Pic"));
            dailyData[count++] = reader.GetInt32(reader.GetOrdinal("Type"));
            if (reader.GetBoolean(reader.GetOrdinal("AddUp")))
                dailyData[count++] = 1;
            else
                dailyData[count++] = 0;

            dailyData[count++] = reader.GetInt32(reader.GetOrdinal("currentNum"));
            dailyData[count++] = reader.GetInt32(reader.GetOrdinal("targetNum"));
        }

        for (int i = 0; i < 3; i++)
        {
            Task data = new Task();
            data.id = dailyData[i * 6];
            data.picId = dailyData[i * 6 + 1];
            data.taskType = (Task.TaskType)dailyData[i * 6 + 2];
            if (dailyData[i * 6 + 3] == 1)
                data.single = false;
            else
                data.single = true;

            data.savedNum = dailyData[i * 6 + 4];
            data.target = dailyData[i * 6 + 5];
            data.dailyTask = true;
            // currenNum starts at the stored progress so that checkTask and saveTask continue from
            // it.
            data.currenNum = data.savedNum;
            DailyTask.Add(data);
        }
        //9 levels with 3 tasks each, 27 mission tasks in total
        int[] levelData = new int[6 * 27];

        count = 0;
        reader = sql.ReadFullTable("MissionTask");
        while (reader.Read())
        {
            levelData[count++] = reader.GetInt32(reader.GetOrdinal("ID"));
            levelData[count++] = reader.GetInt32(reader.GetOrdinal("Pic"));
            levelData[count++] = reader.GetInt32(reader.GetOrdinal("Type"));
            if (reader.GetBoolean(reader.GetOrdinal("AddUp")))
                levelData[count++] = 1;
            else
                levelData[count++] = 0;

            levelData[count++] = reader.GetInt32(reader.GetOrdinal("currentNum"));
            levelData[count++] = reader.GetInt32(reader.GetOrdinal("targetNum"));
        }

        for (int i = 0; i < 27; i++)
        {
            Task data = new Task();
            data.id = levelData[i * 6];
            data.picId = levelData[i * 6 + 1];
            data.taskType = (Task.TaskType)levelData[i * 6 + 2];
            if (levelData[i * 6 + 3] == 1)
                data.single = false;
            else
                data.single = true;

            data.savedNum = levelData[i * 6 + 4];
            data.target = levelData[i * 6 + 5];
            data.dailyTask = false;
            data.currenNum = data.savedNum;
            LevelTask.Add(data);
        }
        closeDB();
    }

	//随机不重复的数字
	public void getNewTask()
    {
        
        openDB();

        // Each new day's task set also draws a new value that decides the gift type.
        prise = Random.Range(0, 100);
        PlayerPrefs.SetInt("Gift", prise);

        int count = sql.checkCout("select count(*) from sqlite_master where type = 'table' and name = 'DailyTask'");
        // An existing DailyTask table is emptied (every ID above 0), and a missing one is created
        // with the same columns as TaskInfo, which the INSERT ... SELECT * below needs.
        if (count!= 0)
        {
                sql.DeleteValuesAND("DailyTask", new string[] { "ID" }, new string[] { ">" }, new string[] { "0" });            
        }

        if (count == 0)
            sql.CreateTable("DailyTask", new string[] { "ID", "Pic", "Type", "AddUp", "currentNum", "targetNum" },
                new string[] { "INTEGER", "INTEGER", "INTEGER", "BOOLEAN", "INTEGER", "INTEGER" });

        // Integer Random.Range excludes the upper bound, so m1 is 1-4, m2 is 5-8 and m3 is 9-12:
        // one template from each group, never the same ID twice.
        int m1 = UnityEngine.Random.Range(1, 5);
        int m2 = UnityEngine.Random.Range(5, 9);
        int m3 = UnityEngine.Random.Range(9, 13);

        Debug.Log(m1 + " " + m2 + " " + m3);

        string val = "INSERT INTO 'DailyTask' SELECT * FROM 'TaskInfo' WHERE ID=" + m1.ToString() + "  OR ID=" + m2.ToString() + " OR ID=" + m3.ToString();
        sql.executeCmd(val);



        closeDB();
    }
    
}
