/*
 * Groups controls into a block with a Flow flag; Add skips null entries and returns the block so
 * calls can chain.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace AISwitch;
internal class PageBlock
{
	public readonly List<Control> Items = new List<Control>();

	public bool Flow;

	public PageBlock(bool flow)
	{
		Flow = flow;
	}

	public PageBlock Add(params Control[] cs)
	{
		Items.AddRange(cs.Where((Control c) => c != null));
		return this;
	}
}
