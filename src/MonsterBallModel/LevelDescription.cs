/*
 * Plain settings holder for a level: name, author, description, date, rating and game mode, plus
 * the secret and white-ball probabilities and a cap on secrets. Most setters store any value,
 * while the last three ignore out-of-range input.
 */
using System;
using System.Xml.Serialization;

namespace	MonsterBallModel
{
	public class LevelDescription
	{
		private int rating = 0;
		private MonsterBallGame gameMode;
		private string name = "";
		private string description = "";
		private string author = "";
		private DateTime date = DateTime.Now;
		private double secretProbability = 0.10f;
		private double whiteBallProbability = 0.20f;
		private int maxSecrets = 6;
		
		public LevelDescription( )
		{}
		public int Rating
		{
			get
			{ return rating; }
			set
			{ rating = value; }
		}
		public string Description
		{
			get
			{ return description; }
			set
			{ description = value; }
		}
		public string Author
		{
			get
			{ return author; }
			set
			{ author = value; }
		}
		public string Name
		{
			get
			{ return name; }
			set
			{ name = value; }
		}
		public MonsterBallGame GameMode
		{
			get
			{ return gameMode; }
			set
			{ gameMode = value; }
		}
		public DateTime Date
		{
			get
			{ return date; }
			set
			{ date = value; }
		}
		public int MaxSecrets
		{
			get
			{ return maxSecrets; }
			// Negative values are dropped and the previous value is kept; for example, setting -1
			// leaves the default of 6.
			set
			{	if ( value >= 0 )
					maxSecrets = value;}
		}
		public double SecretProbability
		{
			get
			{ return secretProbability; }
			// Only values from 0 to 1 inclusive are accepted; setting 1.5 keeps the old value and
			// raises no error.
			set
			{ if ( value >= 0 && value <= 1 )
					secretProbability = value;}
		}
		public double WhiteBallProbability
		{
			get
			{ return whiteBallProbability; }
			set
			{ if ( value >= 0 && value <= 1 )
					whiteBallProbability = value;}
		}
	}
}
