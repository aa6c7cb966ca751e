namespace DeepThought
{
	// Sits in the tick relay list and passes each tick on to its target as a TICK_STRING message.
	public class Relay : Neuron
	{
		#region Private Variables
		private Neuron _target = null;
		private Neuron _tickMessage = null;
		#endregion

		#region Constructors
		public Relay(Neuron parent, CreationParameters parameters)
			: base(parent, parameters)
		{
		}
		#endregion

		#region Public Methods
		public void SetTarget(Neuron target)
		{
			_target = target;
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			base.onMessage(messageItem, resultItem);

			if (messageItem.getName() == TICK_STRING && _target != null && _target.Alive)
			{
				if (_tickMessage == null || !_tickMessage.Alive)
				{
					_tickMessage = Extensions.CreateMessage(TICK_STRING, null);
				}
				_target.message(_tickMessage);
			}
		}
		#endregion
	}
}
