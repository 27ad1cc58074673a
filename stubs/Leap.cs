// A stand-in of the Leap hand sensor, a device: only the members that src/ calls. The host plugs it
// in or out and sets the hands seen over it.
using System;
using System.Collections.Generic;

namespace Leap {

	public class Controller {
		public static bool plugged;
		public static List<Hand> hands = new List<Hand>();

		public bool IsConnected {
			get { return plugged; }
		}

		public Frame Frame () {
			return new Frame { Hands = new List<Hand>(hands) };
		}
	}

	public class Frame {
		public List<Hand> Hands;
	}

	public class Hand {
		public Vector PalmNormal;
	}

	public class Vector {
		public float x, y, z;

		public Vector (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		// The angle in the y-z plane from pointing forward (-z): a palm facing down gives -π/2.
		public float Pitch {
			get { return (float)Math.Atan2(y, -z); }
		}

		// The angle in the x-y plane from pointing down: a palm facing down gives 0.
		public float Roll {
			get { return (float)Math.Atan2(x, -y); }
		}
	}
}
