// level task types, as in LevelVO.tasks
public enum ETask {
	GOAL = 0,
	DECK = 1,
	TIME = 2,
	TABLE = 3,
	STREAK = 4,
	NOJOKER = 5
}
