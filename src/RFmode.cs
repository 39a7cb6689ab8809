/*
 * Lists RF modes; none is 0, so each later member's value equals its comment number.
 */
namespace MathUtil
	{
	public enum RFmode
      {        
        none,
        Gini,  // 1
        Shannon,  // 2
        EucDistGini,  // 3
        Cosine,  // 4
        BinaryCosine,  // 5
        BinaryCosineSelected,  // 6
        BinaryScalarLinear,  // 7
        BinaryReduceNegatives,  // 8
    	}
	}
