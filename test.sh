#!/usr/bin/env bash
# 构建全部程序和测试，在 Mono 下运行测试；任何一步失败则失败。
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PinDesktop.sln
# 代码中的反斜杠路径在 Linux 上也能用
export MONO_IOMAP=all
# 测试写的设置、图片和注册表放在临时文件夹，不进用户目录和 /etc
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
export XDG_CONFIG_HOME="$work/config" MONO_REGISTRY_PATH="$work/registry"
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/PinDesktop.Tests.dll -xml "$work/results.xml"
sed -n 's/.*<assembly [^>]* passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' "$work/results.xml"
