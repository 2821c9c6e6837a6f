/// <summary>
/// Animations for a scratch-off field and the object it reveals; zero is Invalid.
/// </summary>
public enum ScratchOffFieldAnimationType {
		Invalid = 0,
		FieldReveal = 1,
		FieldRevealMiss = 2,
		FieldHide = 3,
		FieldShudder = 4,
		FieldSpawnObject = 5,
		FieldObjectTaunt = 6,
		FieldObjectMultiply = 7,
		FieldObjectCollect = 8,
		FieldObjectIdle = 9
	}
