using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    // <summary>
    // 部门信息
    // </summary>
    struct Department
    {
        // <summary>
        // 部门ID
        // </summary>
        public uint Id { get; set; }

        // <summary>
        // 上级部门ID
        // </summary>
        public uint ParentId { get; set; }

        // <summary>
        // 部门名称
        // </summary>
        public string Name { get; set; }
    }
}
