using UnityEngine;

namespace VirtualInput
{
    /// <summary>
    /// On-screen stick. A touch that goes down, drags and goes up moves the stick; while it is
    /// held, onJoystick gets the tilt every frame (length up to 1), and onJoystickUp gets the last
    /// tilt on release. The pointer handlers are what the event system calls on this object.
    /// </summary>
    public class Joystick : MonoBehaviour
    {
        public delegate void JoystickAction(Vector2 axis);

        public JoystickAction onJoystick;
        public JoystickAction onJoystickUp;

        /// <summary>Distance in screen pixels at which the tilt is full.</summary>
        [SerializeField] float radius = 100f;

        Vector2 origin;
        Vector2 axis;
        bool stay;

        public static Joystick GetJoystick()
        {
            return FindObjectOfType<Joystick>();
        }

        public void OnPointerDown(Vector2 position)
        {
            origin = position;
            axis = Vector2.zero;
            stay = true;
        }

        public void OnDrag(Vector2 position)
        {
            axis = new Vector2((position.x - origin.x) / radius, (position.y - origin.y) / radius);
            if (axis.sqrMagnitude > 1f) { axis = axis.normalized; }
        }

        public void OnPointerUp()
        {
            stay = false;
            onJoystickUp?.Invoke(axis);
            axis = Vector2.zero;
        }

        void Update()
        {
            if (stay && onJoystick != null) { onJoystick(axis); }
        }

        public bool GetJoystickStay()
        {
            return stay;
        }

        /// <summary>The NormalDirection2D nearest to the tilt; ZERO when the stick is centred.</summary>
        public Direction2D Get8DirectionEnum()
        {
            if (axis == Vector2.zero) { return Direction2D.ZERO; }
            var directions = new[] {
                (NormalDirection2D.UP, Direction2D.UP), (NormalDirection2D.DOWN, Direction2D.DOWN),
                (NormalDirection2D.LEFT, Direction2D.LEFT), (NormalDirection2D.LEFT_DOWN, Direction2D.LEFT_DOWN),
                (NormalDirection2D.LEFT_UP, Direction2D.LEFT_UP), (NormalDirection2D.RIGHT, Direction2D.RIGHT),
                (NormalDirection2D.RIGHT_DOWN, Direction2D.RIGHT_DOWN), (NormalDirection2D.RIGHT_UP, Direction2D.RIGHT_UP) };
            var best = Direction2D.ZERO;
            float nearest = float.MaxValue;
            foreach (var (vector, direction) in directions)
            {
                float distance = (axis.normalized - vector).sqrMagnitude;
                if (distance < nearest) { nearest = distance; best = direction; }
            }
            return best;
        }
    }
}
