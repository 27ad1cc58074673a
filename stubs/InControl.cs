// A small replacement of the InControl gamepad library: only the members that src/ calls. The host
// sets the controls of the active device; a press holds for one frame.
using System.Collections.Generic;

namespace InControl {

	public class InputControl {
		public float Value;
		public bool WasPressed;
	}

	public class InputDevice {
		public InputControl DPadUp = new InputControl(), DPadDown = new InputControl(), DPadLeft = new InputControl(), DPadRight = new InputControl();
		public InputControl LeftStickX = new InputControl(), LeftStickY = new InputControl(), RightStickY = new InputControl();
		public InputControl Action2 = new InputControl();
	}

	public static class InputManager {
		public static List<InputDevice> Devices = new List<InputDevice>();
		public static InputDevice ActiveDevice = new InputDevice();
	}
}
