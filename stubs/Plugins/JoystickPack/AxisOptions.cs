// Stand-in for the Joystick Pack plugin's AxisOptions enum (global namespace).
public enum AxisOptions { Both, Horizontal, Vertical }
