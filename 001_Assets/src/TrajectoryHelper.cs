/*
 * Lazily creates one shared helper; building it creates a SamplerDataParser and parses its file
 * right away.
 */
using Assets.Scripts.sampler;

public class TrajectoryHelper
{
    private static TrajectoryHelper instance;
    SamplerDataParser dp;

    public TrajectoryHelper()
    {
        dp = new SamplerDataParser();
        dp.ParseFile();
    }

    public static TrajectoryHelper Instance
    {
        get
        {
            // The first read of Instance pays the parsing cost.
            if (instance == null)
            {
                instance = new TrajectoryHelper();
            }
            return instance;
        }
    }
}
