/*
 * Describes design tools and the groups they belong to. DesignToolGroup carries a group's type,
 * name, icon and content-pane flag. DesignToolBase holds the name, description, class, key and
 * atom that every tool shares. DesignTool adds its type, parent, icons, group, operation type,
 * behaviour flags, provider and child tools.
 */
using System;
using System.Collections.Generic;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
  public class DesignToolGroup
  {
    public DesignToolGroupType Type { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public bool AddToContentPane { get; set; }
    
    public DesignToolGroup(DesignToolGroupType type, string name,string icon, bool addToContentPane)
    {
      Type = type;
      Name = name;
      Icon = icon;
      AddToContentPane = addToContentPane;
    }


  }

  /// <summary>
  /// The protected constructor means only derived types such as DesignTool can be created.
  /// </summary>
  public abstract class DesignToolBase
  {
    public string Name { get; set; }
    public string Description { get; set; }

    public string Class { get; set; }

    public string Key { get; set; }

    public PelteMex.Atom.Atom Atom { get; set; }

    protected DesignToolBase() {}
  }


  public class DesignTool : DesignToolBase
  {

    public DesignToolType Type { get; set; }
    public string ParentName { get; set; }
    public DesignTool Parent { get; set; }

    public string Icon { get; set; }
    public string HighLightIcon { get; set; }

    public DesignToolGroup Group { get; set; }

    public DesignOpType OpType { get; set; }

    public bool IsRepeatable { get; set; }

    public bool IsDraggable { get; set; }

    public bool IsDefaultTool { get; set; }

    public bool IsPowerUser { get; set; }

    public IDesignToolProvider Provider { get; set; }

    /// <summary>
    /// The constructor leaves this list null, so it must be created before any child is added.
    /// </summary>
    public List<DesignTool> Children;

    /// <summary>
    /// A null argument is ignored. Otherwise the contents are passed to Atom.Copy rather than the
    /// Atom property being reassigned.
    /// </summary>
    public void SetAtom(PelteMex.Atom.Atom atom)
    {
      if (atom == null)
        return;
      Atom.Copy(atom);
    }

   

    public DesignTool()
		{
		}


  }
}
