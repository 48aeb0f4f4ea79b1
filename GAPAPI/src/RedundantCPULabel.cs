/*
 * The values L and R fill the leftRight argument of StartMonitoring_ServlinkRedundant.
 */
namespace GAPAPI {
    using System.ServiceModel;
    
	public enum RedundantCPULabel {
		L,
		R
    }
}
