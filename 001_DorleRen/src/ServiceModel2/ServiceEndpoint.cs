namespace ServiceModel2
{
    /// <summary>
    /// 服务基本信息
    /// </summary>
    internal sealed class ServiceEndpoint
    {
        /// <summary>
        /// ID 
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 状态 是否可用 
        /// </summary>
        public bool Enable { get; set; }
        /// <summary>
        /// 权重
        /// </summary>
        public int Weight { get; set; }
        /// <summary>
        /// 绑定类型
        /// </summary>
        public string BindType { get; set; }
        /// <summary>
        /// 可用地址
        /// </summary>
        public string Address { get; set; }
    }
}
