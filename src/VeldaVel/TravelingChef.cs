/*
 * One chef's trip: the constructor picks a random trip length from the postcard's fame and a
 * postcard time inside it, both in minutes from now. Remaining-time queries and the conversion to
 * a received postcard read the stored times.
 */
using UnityEngine;
using RSG;
using SafetyNet;
using Wellador;

namespace VeldaVel {
	[System.Serializable]
	public class TravelingChef {
		public string chefId;
		public string postcardId;
		public float travelTime;
		public bool isPostcardReceived;
		public System.DateTime timeStartedTravel;
		public System.DateTime timeToEndTravel;
		public System.DateTime timeToSendPostcard;

		public TravelingChef (string chefId, Postcard postcard) {
			this.chefId = chefId;
			this.postcardId = postcard.id;

			float minimumTravelTime = 3f;
			float minimumPostcardTime = 2f;
			float time = 0;

			// Only fame values 5, 10, 20, 50 and 100 pick a configured base; any other fame leaves
			// 0, and the minimums below set the times.
			switch(postcard.fame) {
				case 5 : {
					time = Game.instance.globalConfig.gone5;
					break;
				}
				case 10 : {
					time = Game.instance.globalConfig.gone10;
					break;
				}
				case 20 : {
					time = Game.instance.globalConfig.gone20;
					break;
				}
				case 50 : {
					time = Game.instance.globalConfig.gone50;
					break;
				}
				case 100 : {
					time = Game.instance.globalConfig.gone100;
					break;
				}
			}

			// Travel time varies up to 50% either way from the base; base 60 gives 30 to 90
			// minutes.
			travelTime = UnityEngine.Random.Range(time * 0.5f, time * 1.5f);

			// The postcard time falls between half and all of the travel time; travel 80 gives 40
			// to 80.
			float postcardTime = (travelTime / 2f) + (travelTime / 2f) * UnityEngine.Random.value;
			if(Game.GetComponent<DebugConfig>().speedUpTime) {
				travelTime /= 120f;
				postcardTime /= 120f;
			}

			// The minimums apply after any speed-up, and the postcard time is then capped at the
			// travel time. Example: travel 2.5 rises to 3, and postcard 1 rises to 2.
			if(travelTime < minimumTravelTime) {
				travelTime = minimumTravelTime;
			}
			if(postcardTime < minimumPostcardTime) {
				postcardTime = minimumPostcardTime;
			}
			if(postcardTime > travelTime) {
				postcardTime = travelTime;
			}

			this.timeStartedTravel = System.DateTime.Now;
			this.timeToSendPostcard = timeStartedTravel.AddMinutes(postcardTime);
			this.timeToEndTravel = timeStartedTravel.AddMinutes(travelTime);
		}

		public PlayerPostcard GetPlayerPostcard (JsonRecord<Postcard> postcardRecords) {
			Postcard postcard = null;
			postcardRecords.GetRecordById(this.postcardId).MatchSome(tPostcard => {
				postcard = tPostcard;
			});

			// If postcardId is not in the records, the postcard passed on is null.
			return new PlayerPostcard(postcard, this.chefId, this.timeToSendPostcard);
		}

		/// <summary>
		/// Uses only the hours and minutes parts of the difference, so days and seconds are
		/// dropped. 1 day 2 h 5 min gives 125, and the result turns negative once the time has
		/// passed.
		/// </summary>
		public int GetPostcardRemainingTime () {
			var currentTime = System.DateTime.Now;
			var difference = this.timeToSendPostcard - currentTime;
			return (difference.Hours * 60) + difference.Minutes;
		}

		public int GetArrivalRemainingTime () {
			var currentTime = System.DateTime.Now;
			var difference = this.timeToEndTravel - currentTime;
			return (difference.Hours * 60) + difference.Minutes;
		}

		/// <summary>
		/// Setting both times to now makes the remaining-time queries return 0.
		/// </summary>
		public void ZeroOutTimes () {
			this.timeToEndTravel = System.DateTime.Now;
			this.timeToSendPostcard = System.DateTime.Now;
		}
	}
}
