/*
 * Bounce data that adds a settable list of TemporaryIntersectionBean entries.
 */
using System.Collections.Generic;

public interface PierceBounceBean : BounceBean
{
	List<TemporaryIntersectionBean> IntersectionBeanList { get; set; }

}
