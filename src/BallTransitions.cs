// Transitions of a ball's animation machine (BallView).
public enum BallTransitions
{
	Move,
	StartMoveDone,
	DestinationReached,
	DoneMoving,
	Shoot,
	ShootDone,
	Rupture,
	RuptureDone,
	Fight,
	FightDone,
	Attack,
	StartAttackDone,
	DoneAttacking,
	StartScale,
	StartSwallowScale,
	EndScale
}
