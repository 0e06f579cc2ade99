/*
 * Records the cabin's telemetry on each physics step and publishes it through static values that
 * fire change callbacks. FixedUpdate samples the transform, then derives tilt, forward mileage,
 * per-100 stopwatch points, speed, altitude and rigidbody velocity, and copies several of these
 * into CoreData.CurrentLevel. Parts report contacts through UpdateCollision and DeleteCollision
 * into a static per-part table. While the game is running, visualizeCollision reads that table
 * each step to decide whether the car is airborne and to time its flights. The state is static and
 * persists across instances until ClearAllStats or ResetPrevCabinPosition resets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using RC;
using RC.UI;

public class CarBlackBox : MonoBehaviour {
	public static float TopCriticalAltitude = 30.0f;
	public static float BottomCriticalAltitude = -20.0f;

	/// <summary>
	/// Tolerance for float comparisons, and also the threshold below which startFlightTime counts
	/// as zero.
	/// </summary>
	public static readonly float EPSILON = 0.001f;

	/// <summary>
	/// World units are divided by this to get game metres, so a cabin at x = 300 reads as 150 of
	/// mileage.
	/// </summary>
	public static readonly float METRIC_COEFF = 2.0f;

	public static float previousMileageX = 0;
	public static float previousMileageY = 0;
	private float realMileage = 0;
	private float realVectorMileage = 0;
	/// <summary>
	/// mileageIndexer is the current hundreds bucket of level mileage. timePointindexer is the last
	/// bucket that recorded a time point; it starts at -1 so bucket 0 records on the first step.
	/// </summary>
	private int mileageIndexer = 0;
	private int timePointindexer = -1;

	/// <summary>
	/// Set at the first qualifying contact. Flight timing stays off until then, so a car that
	/// starts above the ground does not bank its first drop.
	/// </summary>
	private static bool haveOneCollision = false;

	private static float startFlightTime = 0;

	private static Rigidbody2D _roverRigidbody2D;

	public static Rigidbody2D roverRigidbody2D {
		get {
			return _roverRigidbody2D;
		}
		set {
			_roverRigidbody2D = value;
		}
	}

	/// <summary>
	/// Holds the last kept contact for each part id. A part stays here until DeleteCollision
	/// removes it or OnDestroy clears the table.
	/// </summary>
	private static Dictionary<int, ContactPoint2D> collisionsOfParts = new Dictionary<int, ContactPoint2D>();

	public static bool noCollisions = false;

	public static Action NewCollizionStarted = () => {};

	public static Action<float> MileageChangeAction = (obj) => {};

	public static Action speedWasChanged = () => {};
	private static float speedCache = 0;
	public static float speed {
		get {
			return speedCache;
		}
		// Each setter writes its cache and fires its callback on every assignment, even when the
		// value is unchanged, so listeners run on every physics step.
		set {
			speedCache = value;
			speedWasChanged();
		}
	}

	private static Vector3 speedVectorCache = Vector3.zero;
	public static Vector3 speedVector {
		get {
			return speedVectorCache;
		}
		set {
			speedVectorCache = value;
		}
	}

	public static Action exactSpeedWasChanged = () => {};
	private static float exactSpeedCache = 0;
	public static float exactSpeed {
		get {
			return exactSpeedCache;
		}
		set {
			exactSpeedCache = value;
			exactSpeedWasChanged();
		}
	}

	public static Action tiltWasChanged = () => {};
	private static Quaternion tiltCache = new Quaternion();
	public static Quaternion tilt {
		get {
			return tiltCache;
		}
		set {
			tiltCache = value;
			tiltWasChanged();
		}
	}

	public static Action altitudeWasChanged = () => {};
	private static float altitudeCache = 0;
	public static float altitude {
		get {
			return altitudeCache;
		}
		set {
			altitudeCache = value;
			altitudeWasChanged();
		}
	}

	private Transform cabinTransformCache;
	private Transform cabinTransform {
		get {
			if (this.cabinTransformCache == null) {
				this.cabinTransformCache = this.gameObject.transform;
			}

			return this.cabinTransformCache;
		}
		set {
			this.cabinTransformCache = value;
		}
	}

	public static Vector3 cabinTransformPosition;

	private static float flightTimeCache = 0;

	public static float flightTime {
		get
		{
			return flightTimeCache;
		}
		set
		{
			flightTimeCache = value;
			flightTimeWasChanged();
		}
	}


	public static Action flightTimeWasChanged = () => {};

	[SerializeField]
	private float flyRewardDelay = 0.5f;
	private static float flyRewardDelayStatic = 0.5f;
	public static float FlyRewardDelay{
		get{ 
			return flyRewardDelayStatic;
		}
	}

	/// <summary>
	/// Clearing the static table keeps this car's stale contacts out of the next car's checks. The
	/// unsubscribes mirror the ones in Start.
	/// </summary>
	void OnDestroy() {
		clearAllCollisions();

		CoreData.CurrentLevel.energyIsEmpty -= energyIsEmptyAction;
		CoreData.CurrentLevel.energyWasChanged -= energyChangedAction;

	}

	void Awake()
	{
		// cabinTransform is this object's own transform, so the rigidbody has to sit on the same
		// GameObject.
		roverRigidbody2D = cabinTransform.GetComponent<Rigidbody2D>();

        flyRewardDelayStatic = flyRewardDelay;
	}

	void Start() {

		CoreData.CurrentLevel.energyIsEmpty += energyIsEmptyAction;
		CoreData.CurrentLevel.energyWasChanged += energyChangedAction;

		AudioManager.StartControlFxAudio();
	}

	/// <summary>
	/// The order matters. calculatePos must run first because calculateSpeed reads
	/// cabinTransformPosition, and calculateRealTime reads the level mileage that
	/// calculateRealMileage has just updated.
	/// </summary>
	void FixedUpdate() {
		this.calculatePos();
		this.calculateTilt();
		this.calculateRealMileage();
		this.calculateRealTime();
		this.calculateSpeed();
		this.calculateAltitude();
		this.calculateSpeedVector();


        if (CoreData.gameState == CoreData.GameState.gameRuning){
			visualizeCollision();
		}
	}

	/// <summary>
	/// Writes the backing fields directly, so no change callbacks fire. With previousMileage
	/// zeroed, the next speed sample measures from the origin unless ResetPrevCabinPosition
	/// follows.
	/// </summary>
	public static void ClearAllStats() {
		speedCache = 0;
		exactSpeedCache = 0;
		tiltCache = new Quaternion();
		altitudeCache = 0;

		flightTimeCache = 0;

		startFlightTime = 0;

		haveOneCollision = false;

		previousMileageX = 0;
		previousMileageY = 0;
	}

	/// <summary>
	/// Sets the previous sample to the current position, so the next calculateSpeed sees zero
	/// displacement instead of a jump after the car is placed.
	/// </summary>
	public static void ResetPrevCabinPosition() {
		previousMileageX = cabinTransformPosition.x / METRIC_COEFF;
		previousMileageY = cabinTransformPosition.y / METRIC_COEFF;
	}

	// collisions
	public static void UpdateCollision(Collision2D collision, int partID) {
		// Every contact sets haveOneCollision except one where the other collider is on the
		// VoidZone layer and the collider is tagged Hero. Contacts with destroyed elements or
		// Hero-tagged colliders are not stored; otherwise the last contact wins for the part.
		foreach (ContactPoint2D contact in collision.contacts) {
			if (contact.otherCollider.gameObject.layer != (int)Layers.VoidZone
				|| contact.collider.tag != TagPresets.Hero
			   ) {
				CarBlackBox.haveOneCollision = true;
			}

			if (contact.otherCollider == null
				|| contact.otherCollider.gameObject.layer == (int)Layers.DestroyedElement
				|| contact.collider.tag == TagPresets.Hero
				) {
				continue;
			}

			CarBlackBox.collisionsOfParts[partID] = contact;
		}
	}

	public static void DeleteCollision(int partID) {
		if (collisionsOfParts.ContainsKey(partID)) {
			collisionsOfParts.Remove(partID);
		}
	}

	private static void visualizeCollision() {
		// Starts as airborne and flips to grounded at the first stored contact that still passes
		// the filter. The filter is checked again because a stored part may since have moved to
		// the DestroyedElement layer.
		noCollisions = true;

		foreach (var collision in collisionsOfParts) {
			if (collision.Value.otherCollider == null
				|| collision.Value.otherCollider.gameObject.layer == (int)Layers.DestroyedElement
				|| collision.Value.collider.tag == TagPresets.Hero
				) {
				continue;
			}

			noCollisions = false;

			// Fires once per physics step for as long as the car is grounded, not only when
			// contact begins; the break limits it to one call per step.
			NewCollizionStarted();

			if (SplashDevMenu.isLogDebugInfo) {
				Debug.DrawRay(collision.Value.point, (Vector3)collision.Value.normal + new Vector3(7, 7 ,7), Color.cyan);
			}

			break;
		}

		if (CarBlackBox.haveOneCollision) {
			calculateFlightTime();
		}
	}

	private static void clearAllCollisions() {
		collisionsOfParts.Clear();
	}

	/// <summary>
	/// startFlightTime of 0 means not airborne. Leaving the ground records Time.time. Landing banks
	/// the rounded duration when it reaches FlyRewardDelay: flightTime keeps the level's best and
	/// totalFlyTime adds each flight. While still airborne, flightTime shows the running value.
	/// </summary>
	private static void calculateFlightTime() {
		if (noCollisions && Math.Abs(startFlightTime) < EPSILON) {
			startFlightTime = Time.time;
		}

		if (!noCollisions && Math.Abs(startFlightTime) > EPSILON) {
			// Example: the car leaves the ground at 10.0 s and lands at 11.26 s. The gap rounds to
			// 1.3, which passes a 0.5 delay, so 1.3 becomes the level best if the best was lower,
			// and 1.3 is added to the total.
			var flyTimeTemp = (float)Math.Round(Mathf.Abs(startFlightTime - Time.time), 1);

			if (flyTimeTemp >= flyRewardDelayStatic) {
				CoreData.CurrentLevel.flightTime = CoreData.CurrentLevel.flightTime <= flyTimeTemp ? flyTimeTemp : CoreData.CurrentLevel.flightTime;
				CoreData.CurrentLevel.totalFlyTime += flyTimeTemp;
			}

			startFlightTime = 0f;
		}

		if (noCollisions && Math.Abs(startFlightTime) > EPSILON) {
			var flyTimeTemp = (float)Math.Round(Mathf.Abs(startFlightTime - Time.time), 1);

			if (flyTimeTemp >= flyRewardDelayStatic) {
				flightTime = flyTimeTemp;
			}
		}
	}

	private void energyIsEmptyAction(object sender, EventArgs e) {
		CoreData.gameState = CoreData.GameState.fuelEmpty;

		AudioManager.StopControlFxAudio();
	}

	private void energyChangedAction(object sender, EventArgs e) {
		if (CoreData.gameState == CoreData.GameState.fuelEmpty && CoreData.CurrentLevel.energy > 0) {
			CoreData.gameState = CoreData.GameState.gameRuning;
			AudioManager.StartControlFxAudio();
		}
	}

	private void calculateTilt() {
		tilt = cabinTransform.rotation;
	}

	private void calculatePos() {
		cabinTransformPosition = cabinTransform.position;
	}

	private void calculateVectorMileage() {
		realVectorMileage  = (float)Math.Sqrt(cabinTransform.position.x / METRIC_COEFF * cabinTransform.position.x / METRIC_COEFF + cabinTransform.position.y / METRIC_COEFF * cabinTransform.position.y / METRIC_COEFF);

		if (Math.Abs(CoreData.CurrentLevel.mileageVector - realVectorMileage) > EPSILON) {
			CoreData.CurrentLevel.mileageVector = realVectorMileage;
		}
	}

	private void calculateAltitude() {
		// Uses world y divided by METRIC_COEFF, so altitude can be negative. The level copy is
		// written only when it differs by more than EPSILON.
		altitude = cabinTransform.position.y / METRIC_COEFF;

		if (Math.Abs(CoreData.CurrentLevel.altitude - altitude) > EPSILON) {
			CoreData.CurrentLevel.altitude = altitude;
		}
	}

	private void calculateRealMileage() {
		var previousMileage = realMileage;
        realMileage =  cabinTransform.position.x / METRIC_COEFF;

		// Outside tournament mode the reading is capped at the level length, so crossing the end
		// adds no mileage beyond it.
		if(CoreData.gameMode != CoreData.GameModes.Tournament && realMileage >= CoreData.CurrentLevel.maxLevelLenght) {
			realMileage = CoreData.CurrentLevel.maxLevelLenght;
		}

        previousMileage = realMileage - previousMileage;


		// Level mileage only grows, and only while the game is running. Each increase is also
		// added to totalDistanceTravelled; moving from 40 to 42.5 adds 2.5. Reversing changes
		// neither value, but MileageChangeAction still receives the current reading every step.
		if (Math.Abs(CoreData.CurrentLevel.mileage - realMileage) > EPSILON && CoreData.CurrentLevel.mileage < realMileage
			&& CoreData.gameState == CoreData.GameState.gameRuning) {
			CoreData.CurrentLevel.totalDistanceTravelled += (realMileage - CoreData.CurrentLevel.mileage);
			CoreData.CurrentLevel.mileage = realMileage;
		}

		MileageChangeAction(realMileage);
	}

	private void calculateRealTime() {
		// Example: mileage 250 gives bucket 2. If the last bucket was 1, the stopwatch time is
		// appended and the bucket advances, so at most one point is recorded per step. If
		// "LevelStopwatch" is not enabled, the bucket still advances and that point is skipped.
		mileageIndexer = (int)(CoreData.CurrentLevel.mileage / 100);
		if (timePointindexer < mileageIndexer) {
			timePointindexer = mileageIndexer;
			var timeInPoint = -1.0;
			if (GlobalTimeCounter.IsStopwatchEnabled("LevelStopwatch")) {
				timeInPoint = GlobalTimeCounter.GetTimeOfStopwatch("LevelStopwatch");
			}

			if (timeInPoint >= 0) {
				if (SplashDevMenu.isLogDebugInfo) {
					Debug.Log("CarlackBox.calculateRealTime : timeInPoint " + timeInPoint);
				}
				CoreData.CurrentLevel.RealTimePoint.Add(timeInPoint);
				CoreData.CurrentLevel.RealTimePointWasChanged();
			}
		}
	}

	private void calculateSpeed() {
		var dx = cabinTransformPosition.x / METRIC_COEFF - previousMileageX;
		var dy = cabinTransformPosition.y / METRIC_COEFF - previousMileageY;

		var distance = (float)Math.Sqrt(dx * dx + dy * dy);

		// The sign depends only on horizontal direction: any leftward move makes the speed
		// negative, even when most of the motion is vertical.
		var signFlag = dx < 0 ? -1 : 1;

		// Example: a move of 0.04 world units in one 0.02 s step is 0.02 game metres, which is 1
		// per second, and times 3.6 gives 3.6.
		exactSpeed = distance / Time.fixedDeltaTime * 3.6f * signFlag;

		// Lerp with t = fixedDeltaTime moves the shown speed that fraction of the way toward the
		// rounded exact value (2% per step at 0.02 s), which smooths out jitter.
		speed = Mathf.Lerp(speed, (float)Math.Round(exactSpeed, 5), Time.fixedDeltaTime);

		previousMileageX = cabinTransformPosition.x / METRIC_COEFF;
		previousMileageY = cabinTransformPosition.y / METRIC_COEFF;
	}

	private void calculateSpeedVector()
	{
		// Raw rigidbody velocity in world units per second; unlike speed, it is not divided by
		// METRIC_COEFF or multiplied by 3.6.
		speedVector = roverRigidbody2D.velocity;
	}
}
