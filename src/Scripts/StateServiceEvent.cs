using DeepThought;

// A state service request is done: eData is its StateServiceEventData.
public delegate void StateServiceEvent(Neuron eData);
