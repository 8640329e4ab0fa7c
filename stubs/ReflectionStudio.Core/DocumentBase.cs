// Stand-in for the host program's ReflectionStudio.Core assembly: the base class of its documents.
using System.Collections.Generic;
using System.Windows.Controls;

namespace ReflectionStudio.Components.UserControls
{
    public class DocumentBase : UserControl
    {
        /// <summary>
        /// The host hands a document its connections here before it shows it.
        /// </summary>
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}
