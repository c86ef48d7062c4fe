// States of a ball's animation machine (BallView).
public enum BallStates
{
	Idle,
	StartMove,
	Moving,
	EndMove,
	Shooting,
	Rupturing,
	Fighting,
	StartAttack,
	Attacking,
	EndAttack,
	Scaling
}
