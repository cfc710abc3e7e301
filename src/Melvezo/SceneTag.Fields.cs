/*
 * Field part of SceneTag: a fixed object name and a set of distinct tag strings.
 */
using System.Collections.Generic;

namespace Melvezo
{
    public partial class SceneTag
    {
        const string OBJ_NAME = "__SceneTag__";

        HashSet<string> tags = new HashSet<string>();
    }
}
