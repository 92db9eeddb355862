// The eye-protection time: when the counted time started.
public class HealythTimeModel {

    private static HealythTimeModel instance;

    public static HealythTimeModel Instance {
        get {
            if (instance == null) {
                instance = new HealythTimeModel();
            }
            return instance;
        }
    }

    // Time.realtimeSinceStartup when the time began.
    public float StartTime;
}
