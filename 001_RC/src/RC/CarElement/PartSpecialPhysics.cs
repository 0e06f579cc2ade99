/*
 * Base behaviour for a part's physics-driven abilities. Control calls record which of forward,
 * back, turbo and jet are held, and FixedUpdate passes each set flag to its Special*Action hook,
 * while the buff hook runs in Update; subclasses override these hooks. Enabling lets the part
 * accept commands and starts its buff. Disabling clears every flag and moves the part and its
 * direct children to the DestroyedElement layer, which CarBlackBox skips when tracking contacts.
 */
using UnityEngine;

using RC.UI;

namespace RC.CarElement
{

	public abstract class PartSpecialPhysics : MonoBehaviour
	{

		[SerializeField]
		private Part part;

		protected const float SpendFuelTime = 0.1f;
		protected float SpendFuelTimer;

		protected const float EPSILON = 0.01f;

		protected bool CanListenControlCommands;
		protected bool ActiveForward;
		protected bool ActiveBack;
		protected bool ActiveTurbo;
		protected bool ActiveBuff;
		protected bool ActiveJet;

		private bool partIsEnable;

		public bool PartIsEnable {
			get {
				return this.partIsEnable;
			}
			set {
				// Acts only on a change. The field starts false, so assigning false first does
				// nothing, and MakePartDisable runs only after the part has been enabled.
				if (this.partIsEnable != value) {
					this.partIsEnable = value;

					if (this.partIsEnable) {
						this.MakePartEnable();
					}
					else {
						this.MakePartDisable();
					}
				}
			}
		}

		protected virtual void Awake()
		{

		}

		protected virtual void Start()
		{

		}

		protected virtual void Update()
		{
			if (this.ActiveBuff) {
				this.SpecialBuffAction();
			}
		}

		protected virtual void LateUpdate()
		{

		}

		protected virtual void FixedUpdate()
		{
			if (this.ActiveForward) {
				this.SpecialForwardAction();
			}
			if (this.ActiveBack) {
				this.SpecialBackAction();
			}
			if (this.ActiveTurbo) {
				this.SpecialTurboAction();
			}
			if (this.ActiveJet) {
				this.SpecialJetAction(jetState);
			}
		}

		protected virtual void OnDestroy()
		{

		}

		public virtual void ForwardMotionSpecialAction(bool isActive)
		{
			// While commands are refused, the flag is forced off rather than left as it was, so a
			// held button cannot keep acting after the part is disabled.
			if (!this.CanListenControlCommands) {
				this.ActiveForward = false;
				return;
			}
			this.ActiveForward = isActive;
		}

		public virtual void BackMotionSpecialAction(bool isActive)
		{
			if (!this.CanListenControlCommands) {
				this.ActiveBack = false;
				return;
			}
			this.ActiveBack = isActive;
		}

		public virtual void TurboMotionSpecialAction(bool isActive)
		{
			if (!this.CanListenControlCommands) {
				this.ActiveTurbo = false;
				return;
			}
			this.ActiveTurbo = isActive;
		}

		protected CarController.BtnJetState jetState;
		
		public virtual void JetMotionSpecialAction(bool isActive, CarController.BtnJetState jetState)
		{
			if (!this.CanListenControlCommands) {
				this.ActiveJet = false;
				return;
			}
			// The jet state is stored so FixedUpdate can pass it to the overload that takes a
			// state.
			this.jetState = jetState;
			this.ActiveJet = isActive;
		}

		protected virtual void MakePartEnable()
		{
			CanListenControlCommands = true;
			ActiveBuff = true;
		}

		protected virtual void MakePartDisable()
		{
            CanListenControlCommands = false;
            ActiveTurbo = false;
            ActiveBack = false;
            ActiveForward = false;
            ActiveJet = false;
		    ActiveBuff= false;
            gameObject.layer = (int)Layers.DestroyedElement;

            foreach (Transform child in transform) {
				child.gameObject.layer = (int)Layers.DestroyedElement;
			}
		}

		protected virtual void SpendFuel(float consumption = 0.0f)
		{
			// The timer grows by Time.deltaTime, which is the fixed step inside FixedUpdate. Once
			// it reaches 0.1, one deduction is made and the timer restarts, so consumption is
			// charged per interval rather than per call; the call that deducts adds no time.
			if (SpendFuelTimer >= SpendFuelTime) {
                CoreData.CurrentLevel.energy -= consumption;
				SpendFuelTimer = 0f;
			}
			else {
				SpendFuelTimer += Time.deltaTime;
			}
		}

		protected virtual void SpecialForwardAction()
		{

		}

		protected virtual void SpecialBackAction()
		{

		}

		protected virtual void SpecialTurboAction()
		{

		}

		protected virtual void SpecialJetAction()
		{

		}

        protected virtual void SpecialJetAction(CarController.BtnJetState jetState)
        {

        }

		protected virtual void SpecialBuffAction()
		{

		}

		public virtual void BeforePartDestruction(Part.DestroyReason destroyReason)
		{

		}

		public virtual void AfterPartDestruction(Part.DestroyReason destroyReason)
		{

		}
	}
}
