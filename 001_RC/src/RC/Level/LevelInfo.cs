/*
 * Inspector-edited description of one level, read through properties: its menu placement, level
 * type, gravity, completion rewards, experience rate, required user level, excluded part types and
 * menu text colors. Each reward is kept as a separate amount and currency field and is joined into
 * a CurrencyItem only when read. Apart from the reward pair, the experience helper and the null
 * handling of ExcludeParts, the properties read and write their field directly.
 */
using UnityEngine;
using static RC.Level.Level;
using RC.Currency;

namespace RC.Level
{
	/// <summary>
	/// информация об уровне
	/// </summary>
	public class LevelInfo : MonoBehaviour
	{
		[SerializeField]
		private string 			levelMenuPlaneName;

		[SerializeField]
		private LevelName 		levelName;
		
		[SerializeField]
		private int 			levelPositionInMenu;

		[SerializeField]
		private LevelType 		levelType;

		[SerializeField]
		private float 			gravityForce;
		
		[SerializeField]
		private CurrencyType 	awardForFirstCompleteCurrType;

		[SerializeField]
		private int 			awardForFirstCompleteCount;
		
		[SerializeField]
		private CurrencyType 	awardForCompleteCurrType;

		[SerializeField]
		private int 			awardForCompleteCount;

		[SerializeField]
		private float 			expCoeff;

		[SerializeField]
		private int 			userLevelUnlocked;

		[SerializeField]
		private CoreDataShop.PartType[] 		excludeParts = new CoreDataShop.PartType[] {};

		[SerializeField]
		private Color			textColor = Color.white;

		/// <summary>
		/// Defaults to black with zero alpha, so no outline shows until a color is set.
		/// </summary>
		[SerializeField]
		private Color			textOutlineColor = new Color(0, 0 ,0, 0);

		public string LevelMenuPlaneName
		{
			get 
			{
				return levelMenuPlaneName;
			}
			set 
			{
				levelMenuPlaneName = value;
			}
		}

		public LevelName LevelName
		{
			get 
			{
				return levelName;
			}
			set 
			{
				levelName = value;
			}
		}

		public int LevelPositionInMenu
		{
			get 
			{
				return levelPositionInMenu;
			}
			set 
			{
				levelPositionInMenu = value;
			}
		}

		public LevelType LevelType
		{
			get 
			{
				return levelType;
			}
			set 
			{
				levelType = value;
			}
		}

		public float GravityForce
		{
			get 
			{
				return gravityForce;
			}
			set 
			{
				gravityForce = value;
			}
		}

		/// <summary>
		/// Builds a new CurrencyItem on every read, so changing the returned item does not touch
		/// this component; assign the property to update the amount and the currency together.
		/// </summary>
		public CurrencyItem AwardForFirstComplete
		{
			get 
			{
				return new CurrencyItem(awardForFirstCompleteCount, awardForFirstCompleteCurrType);
			}
			set 
			{
				awardForFirstCompleteCount = value.Money;
				awardForFirstCompleteCurrType = value.CurrencyType;
			}
		}

		public CurrencyItem AwardForComplete
		{
			get 
			{
				return new CurrencyItem(awardForCompleteCount, awardForCompleteCurrType);
			}
			set 
			{
				awardForCompleteCount = value.Money;
				awardForCompleteCurrType = value.CurrencyType;
			}
		}

		public float ExpCoeff
		{
			get 
			{
				return expCoeff;
			}
			set 
			{
				expCoeff = value;
			}
		}

		public int UserLevelUnlocked
		{
			get 
			{
				return userLevelUnlocked;
			}
			set 
			{
				userLevelUnlocked = value;
			}
		}

		/// <summary>
		/// The getter returns the stored array itself, so editing its elements changes this level's
		/// list directly.
		/// </summary>
		public CoreDataShop.PartType[] ExcludeParts
		{
			get 
			{
				return excludeParts;
			}
			set 
			{
				// Null becomes an empty array, so with the empty initial value the getter never
				// yields null.
				if (value == null)
				{
					excludeParts = new CoreDataShop.PartType[] {};				
				}
				else
				{
					excludeParts = value;
				}
			}
		}

		/// <summary>
		/// The cast truncates toward zero. For example, expCoeff 0.5 and 123 meters give 61.5,
		/// which returns 61, and a negative product such as -2.7 returns -2.
		/// </summary>
		public int getExpByMeters(float meters)
		{
			return (int)(expCoeff * meters);
		}

		public Color TextColor 
		{
			get 
			{
				return textColor;
			}
			set 
			{
				textColor = value;
			}
		}
		
		public Color TextOutlineColor 
		{
			get 
			{
				return textOutlineColor;
			}
			set 
			{
				textOutlineColor = value;
			}
		}
	}
}
