using Xunit;

// SysConfig 与 LogManager 是进程级的静态状态: 测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
