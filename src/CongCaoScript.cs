/*
 * Root of the notice response JSON: the messages shown in the scroll.
 */
using System.Collections.Generic;

public class CongCaoScript
{
	public List<CongCaoResult> messages { get; set; }
}
